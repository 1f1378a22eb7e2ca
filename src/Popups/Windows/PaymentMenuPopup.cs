/*
 * Shows the store window: one quick-buy row per common item of the active payment menu, promo art
 * and an optional countdown when a promo is active, and tracking of open, buy and close.
 * InitPopupContent builds the rows from a hidden template, then ProcessPromo adjusts the title and
 * starts the timer for a timed promo. When the promo ends or the payment menu changes while a
 * promo is active, the window queues a fresh copy of itself and closes, so it is always rebuilt
 * from the current menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Popups.Windows
{
	public class PaymentMenuPopup : BasePopup
	{
		
		private Popups.Items.QuickBuyItem _buyItemTemplate;
		private Popups.Items.QuickBuyItem[] _buyItems;

		private GameObject _leftPromoArt;
		private GameObject _rightPromoArt;
		private GameObject _textTitle;

		private GameObject _timerPromo;
		private tk2dTextMesh _timerValue;
		
		private void Awake () {
			
			_buyItemTemplate = transform.Find ("QuickBuyItem").gameObject.GetComponent<Popups.Items.QuickBuyItem> ();
			// Hidden until InitPopupContent finds at least one item, so an empty menu shows no
			// rows.
			_buyItemTemplate.gameObject.SetActive (false);
			
			_leftPromoArt = transform.Find ("Title/ArtPromoLeft").gameObject;
			_rightPromoArt = transform.Find ("Title/ArtPromoRight").gameObject;

			_timerPromo = transform.Find("Timer").gameObject;
			_timerValue = _timerPromo.transform.Find("Text").GetComponent<tk2dTextMesh>();
			_textTitle = transform.Find ("Title/TextTitle").gameObject;
		}
		
		/// <summary>
		/// popupData must be a PaymentMenuPopupData, because its autoOpen flag is read for tracking
		/// and again when the timer reopens the menu.
		/// </summary>
		public override void InitPopupContent( Popups.Data.PopupData popupData )
		{
			base.InitPopupContent( popupData );
			
			Transform closeButtonTransform = this.transform.Find( "CloseButton" );
			InitCustomCloseItem( closeButtonTransform.GetComponent<tk2dUIItem>() );

			Payments.PaymentManager.instance.menuChangedEvent += PaymentMenuChangedEvent;
			Payments.PaymentManager.instance.CheckCurrentPromos ();
			// The promo is marked as opened after CheckCurrentPromos, so the mark applies to the
			// promo just found.
			Payments.PaymentManager.instance.MarkPromoAsOpened ();
			List<Payments.PaymentItem> paymentItems = Payments.PaymentManager.instance.activeMenu.commonItems;
			Data.PaymentMenuPopupData data = popupData as Data.PaymentMenuPopupData;
			_buyItems = new Popups.Items.QuickBuyItem[paymentItems.Count];
			if (paymentItems.Count > 0) {
				_buyItems [0] = _buyItemTemplate;
				_buyItemTemplate.gameObject.SetActive (true);
				
				float topOffsetY = 0.9f;
				
				int paymentIndex = 0;
				foreach (Payments.PaymentItem paymentItem in paymentItems) {
					if (_buyItems [paymentIndex] == null) {
						// Row n is cloned 0.9 units below the template per index, e.g. row 3 at y
						// minus 2.7; row 0 is the template itself.
						_buyItems [paymentIndex] = GOUtils.CloneGameObject (_buyItemTemplate.gameObject, _buyItemTemplate.transform.position.x, _buyItemTemplate.transform.position.y - topOffsetY * paymentIndex, _buyItemTemplate.transform.position.z, false).GetComponent<Popups.Items.QuickBuyItem> ();
						_buyItems [paymentIndex].transform.parent = _buyItemTemplate.transform.parent;
					}
					// The flags are written onto the shared PaymentItem objects of the active
					// menu, so they stay set on those items after this window closes: the first
					// item is marked best price and the fourth most popular.
					if ( paymentIndex == 0 ) {
						paymentItem.bestPrice = true;
					} else if ( paymentIndex == 3 ) {
						paymentItem.mostPopular = true;
					}
					_buyItems [paymentIndex].SetItemData (paymentItem);
					_buyItems [paymentIndex].buyAction += BuyItemHandler;
					
					paymentIndex++;
				}
			}
			
			ProcessPromo ();

			Hashtable hash = new Hashtable();
			hash.Add( "menu", Payments.PaymentManager.instance.activeMenu.name );
			hash.Add("place", MainScript.gameData.CurrentState);
			// way is 0 for an automatic open and 1 otherwise.
			hash.Add("way", data.autoOpen ? 0 : 1);
			TrackersModel.Instance.DoTrack (new TrackParamsVO ("store:open", "top_panel", hash));
		}
		
		/// <summary>
		/// Resets the art, timer and title to the no-promo layout first, so the layout matches the
		/// current promo; a timed promo raises the title from 2.5 to 3 to make room for the timer.
		/// </summary>
		private void ProcessPromo() {
			
			_leftPromoArt.SetActive( false );
			_rightPromoArt.SetActive( false );
			_timerPromo.SetActive (false);
			GOUtils.SetGlobalY( _textTitle.transform, 2.5f );
			Payments.PaymentPromo activePromo = Payments.PaymentManager.instance.activePromo;
			if (activePromo != null) {
				_leftPromoArt.SetActive( true );
				_rightPromoArt.SetActive( true );
				
				if ( activePromo.timed ) {
					_timerPromo.SetActive (true);
					GOUtils.SetGlobalY( _textTitle.transform, 3f );
					StartUpdateTimer();
				}
				
				switch (activePromo.menuName) {
				case "doubleBuy":
					foreach( Popups.Items.QuickBuyItem item in _buyItems ) {
						item.EnableDoubleBuyView();
					}
					break;
				}
			}
		}

		
		private void StartUpdateTimer() {
			StopUpdateTimer ();
			UpdateTimerDisplay ();
			StartCoroutine ("UpdateTimerCoroutine");
		}
		
		private void StopUpdateTimer() {
			StopCoroutine ("UpdateTimerCoroutine");
		}

		private IEnumerator UpdateTimerCoroutine() {
			while( true ) {
				yield return new WaitForSeconds(1.0f);
				UpdateTimerDisplay();
			}
		}

		private void UpdateTimerDisplay() {
			Payments.PaymentManager.instance.CheckCurrentPromos ();
			Payments.PaymentPromo activePromo = Payments.PaymentManager.instance.activePromo;
			if (activePromo != null) {
				_timerValue.text = Payments.PaymentManager.instance.activePromo.GetTimeLeftString();
				_timerValue.maxChars = _timerValue.text.Length;
			} else {
				// Reopens the menu with the same autoOpen value this window was given, then closes
				// this one.
				PopupManager.instance.AddPopup ( new Popups.Data.PaymentMenuPopupData( ( popupData as Popups.Data.PaymentMenuPopupData ).autoOpen ) );
				CloseItemClickHandler();
			}
		}

		private void PaymentMenuChangedEvent() {
			if (Payments.PaymentManager.instance.activePromo != null) {
				// A reopen caused by a menu change is tracked as a manual open, since autoOpen is
				// false.
				PopupManager.instance.AddPopup ( new Popups.Data.PaymentMenuPopupData( false ) );
				CloseItemClickHandler();
			}
		}

		/// <summary>
		/// Tracks first and purchases afterwards; the break keeps only the first matching row, so
		/// position and payment_service_id are added once, or not at all when no row matches.
		/// </summary>
		private void BuyItemHandler( Payments.PaymentItem item ) {
			
			Hashtable hash = new Hashtable();
			for( int i = 0; i < _buyItems.Length; i++ ) {
				if ( _buyItems[i].ItemData == item ) {
					hash.Add( "position", i );
					hash.Add( "payment_service_id", item.serviceId );
					break;
				}
			}

			hash.Add( "price", item.price );
			hash.Add( "base_chips", item.baseAmount );
			hash.Add( "total_chips", item.totalAmount );
			hash.Add( "type", "coins" );
			hash.Add( "points", 0 );
			hash.Add( "menu", Payments.PaymentManager.instance.activeMenu.name );
			TrackersModel.Instance.DoTrack (new TrackParamsVO ("store:buy:coins", "top_panel", hash));

			Payments.PaymentManager.instance.PurchaseItem (item);
		}
		
		/// <summary>
		/// Unlike the other no-money windows, the unsubscribe, close tracking and timer stop run
		/// unconditionally; activeMenu is read again here for the menu name.
		/// </summary>
		protected override void OnDestroy()
		{
			if ( ServerConnector.instance != null && !MainScript.firstOfferTriggered ) {
				MainScript.firstOfferTriggered = true;
				Payments.PaymentManager.instance.LaunchCheckPromo();
			}
			Payments.PaymentManager.instance.menuChangedEvent -= PaymentMenuChangedEvent;
			Hashtable hash = new Hashtable();
			hash.Add( "menu", Payments.PaymentManager.instance.activeMenu.name );
			TrackersModel.Instance.DoTrack (new TrackParamsVO ("store:close", "top_panel", hash));
			
			StopUpdateTimer ();
			base.OnDestroy ();
		}
	}
}
