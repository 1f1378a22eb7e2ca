/*
 * Shows a short promo offer: up to two quick-buy rows from the active menu's common items, an
 * optional countdown for a timed promo, and a view-more button that opens the full store. If no
 * promo is active once the rows are built, the window closes itself right away, and it also closes
 * when the countdown finds the promo gone. Tracking events are sent on open, buy, view-more and
 * close, tagged with the lobby or slot place.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Popups.Windows
{
	
	public class PaymentPromoPopup : BasePopup
	{
		
		private tk2dUIItem _viewMoreButton;
		
		private Popups.Items.QuickBuyItem _buyItemTemplate;
		private Popups.Items.QuickBuyItem[] _items;

		private GameObject _timerPromo;
		private tk2dTextMesh _timerValue;
		
		private tk2dSlicedSprite _popupBg;

		/// <summary>
		/// Computed once in InitPopupContent: "lobby" when the game state is lobby, "slot" for
		/// every other state.
		/// </summary>
		private string _placeValue;

		private void Awake () {
			
			_buyItemTemplate = transform.Find ("QuickBuyItem").gameObject.GetComponent<Popups.Items.QuickBuyItem> ();
			
			_timerPromo = transform.Find("Timer").gameObject;
			_timerValue = _timerPromo.transform.Find("Text").GetComponent<tk2dTextMesh>();
			
			_popupBg = transform.Find ("PopupBg").gameObject.GetComponent<tk2dSlicedSprite> ();
			
			_viewMoreButton = transform.Find ("ViewMoreButton").gameObject.GetComponent<tk2dUIItem> ();

		}
		
		public override void InitPopupContent( Popups.Data.PopupData popupData ) {
			
			base.InitPopupContent( popupData );
			// Static flag cleared on every open; nothing in this class sets it back.
			Data.PaymentPromoPopupData.canShow = false;
			_placeValue = (MainScript.gameData.CurrentState == "lobby") ? "lobby" : "slot";
			
			Transform closeButtonTransform = this.transform.Find( "CloseButton" );
			InitCustomCloseItem( closeButtonTransform.GetComponent<tk2dUIItem>() );
			
			Payments.PaymentManager.instance.CheckCurrentPromos ();
			Payments.PaymentMenu activeMenu = Payments.PaymentManager.instance.activeMenu;
			// Fixed at two slots regardless of how many common items exist.
			_items = new Popups.Items.QuickBuyItem[2];
			if ( activeMenu.commonItems.Count > 0 ) {
				_items[0] = _buyItemTemplate;
				
				// Fills up to two rows, one per common item; with one item the second row stays null,
				// with none both do.
				for( int i = 0; i < 2 && i < activeMenu.commonItems.Count; i++ ) {
					if ( _items[i] == null ) {
						_items[i] = GOUtils.CloneGameObject( _buyItemTemplate.gameObject, _buyItemTemplate.transform.position.x, _buyItemTemplate.transform.position.y - i * 0.9f, _buyItemTemplate.transform.position.z, false).GetComponent<Popups.Items.QuickBuyItem>();
						_items[i].gameObject.SetActive( true );
						_items[i].transform.parent = _buyItemTemplate.transform.parent;
					}

					_items[i].SetItemData( activeMenu.commonItems[i] );
					_items[i].buyAction += BuyItemHandler;
				}
			}
			// Open tracking is sent before ProcessPromo, so it fires even when the popup closes at
			// once for lack of a promo.
			TrackersModel.Instance.DoTrack (new TrackParamsVO (Trackers.PROMO_POPUP_OPEN, _placeValue));
			ProcessPromo ();
		}
		
		private void ProcessPromo() {
			
			_timerPromo.SetActive (false);
			Payments.PaymentPromo activePromo = Payments.PaymentManager.instance.activePromo;
			if (activePromo != null) {
				
				if ( activePromo.timed ) {
					_timerPromo.SetActive (true);
					StartUpdateTimer();
				}
			
				switch (activePromo.menuName) {
				case "doubleBuy":
					foreach( Popups.Items.QuickBuyItem item in _items ) {
						if (item != null){
							item.EnableDoubleBuyView();
						}
					}
					break;
				}
				// The view-more handler is wired only when a promo is active; otherwise the popup
				// closes in the else branch.
				_viewMoreButton.OnClick += ViewMoreClick;

			} else {
				CloseItemClickHandler();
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
				// On expiry this closes without queueing a replacement, unlike the store and
				// no-money windows.
				CloseItemClickHandler();
			}
		}

		private void BuyItemHandler( Payments.PaymentItem itemToBuy ) {
			Payments.PaymentManager.instance.PurchaseItem (itemToBuy);
			System.Collections.Hashtable hash = new System.Collections.Hashtable();
			
			for( int i = 0; i < _items.Length; i++ ) {
				if ( _items[i] != null && _items[i].ItemData == itemToBuy ) {
					hash.Add( "position", i );
				}
			}
			
			hash.Add( "price", itemToBuy.price );
			hash.Add( "base_chips", itemToBuy.baseAmount );
			hash.Add( "total_chips", itemToBuy.totalAmount );
			hash.Add( "type", "coins" );
			hash.Add( "payment_service_id", itemToBuy.serviceId );
			TrackersModel.Instance.DoTrack (new TrackParamsVO (Trackers.PROMO_POPUP_BUY, _placeValue, hash));
		
		}
		
		/// <summary>
		/// Tracks the click, queues the full store as a manual open, then closes this popup.
		/// </summary>
		private void ViewMoreClick() {
			TrackersModel.Instance.DoSimpleTrack(Trackers.PROMO_POPUP_VIEW_MORE_CLICK, null, _placeValue);
			PopupManager.instance.AddPopup ( new Popups.Data.PaymentMenuPopupData( false ) );
			CloseItemClickHandler();
		}
		
		protected override void OnDestroy()
		{
			// Removing a handler that was never added to a C# event does nothing, so this is
			// harmless when ProcessPromo closed the popup before wiring view-more.
			if (_viewMoreButton != null){
				TrackersModel.Instance.DoTrack (new TrackParamsVO (Trackers.PROMO_POPUP_CLOSE, _placeValue));
				_viewMoreButton.OnClick -= ViewMoreClick;
				StopUpdateTimer ();
			}
			base.OnDestroy ();
		}
	}
}
