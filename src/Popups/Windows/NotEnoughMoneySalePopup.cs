/*
 * Sale variant of the out-of-coins window: Start caches its title, countdown text and sale item
 * template, and the init and destroy overrides only pass through to the base popup.
 */
using UnityEngine;

namespace Popups.Windows
{
	public class NotEnoughMoneySalePopup : BasePopup
	{
		
		private tk2dTextMesh _saleTitle;
		private tk2dTextMesh _timeLeftField;
		
		private Popups.Items.SaleBuyItem _buyItemTemplate;
		
		
		
		/// <summary>
		/// Runs in Start, after Awake, and only looks up children by fixed path.
		/// </summary>
		private void Start () {
			
			_saleTitle = transform.Find ("SaleTitle").gameObject.GetComponent<tk2dTextMesh> ();
			_timeLeftField = transform.Find ("TimeLeftValue").gameObject.GetComponent<tk2dTextMesh> ();
			
			_buyItemTemplate = transform.Find ("SaleBuyItem").gameObject.GetComponent<Popups.Items.SaleBuyItem> ();
			
		}
		
		public override void InitPopupContent( Popups.Data.PopupData popupData )
		{
			base.InitPopupContent( popupData );
			
		}
		
		
		
		protected override void OnDestroy()
		{
			base.OnDestroy ();
		}
	}
}
