/*
 * Shows the out-of-coins window in a slot: the current balance and total bet, a list of quick-buy
 * rows built from the active payment menu's no-money items, and a button that lowers the bet when
 * the balance allows it. Awake caches child objects; InitPopupContent fills them, subscribes to
 * menu changes and tracks the opening, then ProcessPromo adjusts the layout for an active promo. A
 * timed promo starts a once-per-second coroutine that refreshes the countdown and, once the promo
 * is gone, reopens a fresh no-money popup in place of this one. OnDestroy undoes the subscriptions
 * and may launch the first promo check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Popups.Windows
{
	public class NotEnoughMoneyPopup : BasePopup
	{

		/// <summary>
		/// Static, so it outlives the window; ReduceButtonClick sets it to true and nothing in this
		/// class clears it.
		/// </summary>
		public static bool WAS_REDUCED = false;

		private tk2dTextMesh _balanceField;
		private tk2dTextMesh _betField;
		private tk2dUIItem _reduceRateButtonItem;

		private Popups.Items.QuickBuyItem _buyItemTemplate;
		private Popups.Items.QuickBuyItem[] _items;

		private GameObject _timerPromo;
		private tk2dTextMesh _timerValue;

		private tk2dSlicedSprite _popupBg;

		private bool _wasBought = false;

		/// <summary>
		/// Looks up children by fixed paths, so renaming any of these objects in the prefab breaks
		/// the popup at open time.
		/// </summary>
		private void Awake () {

			_balanceField = transform.Find ("BgLeft/BalanceAmount").gameObject.GetComponent<tk2dTextMesh> ();
			_betField = transform.Find ("BgRight/BalanceAmount").gameObject.GetComponent<tk2dTextMesh> ();
			_reduceRateButtonItem = transform.Find ("ReduceRateButton").gameObject.GetComponent<tk2dUIItem>();
			// The reduce button gets its click handler only when the bets allow a reduction at the
			// current coin count; otherwise it is hidden and never wired.
			if (MainScript.gameData.slotData.Bets.CanReduceBet(MainScript.gameData.user.coins)){
				_reduceRateButtonItem.OnClick += ReduceButtonClick;
			}else{
				_reduceRateButtonItem.gameObject.SetActive(false);
			}

			_buyItemTemplate = transform.Find ("QuickBuyItem").gameObject.GetComponent<Popups.Items.QuickBuyItem> ();

			_timerPromo = transform.Find("Timer").gameObject;
			_timerValue = _timerPromo.transform.Find("Text").GetComponent<tk2dTextMesh>();

			_popupBg = transform.Find ("PopupBg").gameObject.GetComponent<tk2dSlicedSprite> ();

		}

		/// <summary>
		/// Requires Awake to have run, since every cached field is used here; the rows and their
		/// buy handlers are created once per call.
		/// </summary>
		public override void InitPopupContent( Popups.Data.PopupData popupData )
		{
			base.InitPopupContent( popupData );

			Transform closeButtonTransform = this.transform.Find( "CloseButton" );
			InitCustomCloseItem( closeButtonTransform.GetComponent<tk2dUIItem>() );

			// Subscribed here and removed in OnDestroy; CheckCurrentPromos runs right after so
			// activeMenu and activePromo read below are current.
			Payments.PaymentManager.instance.menuChangedEvent += PaymentMenuChangedEvent;
			Payments.PaymentManager.instance.CheckCurrentPromos ();

			_balanceField.text = MainScript.gameData.user.coins.ToString();
			// maxChars is set to exactly the text length so the whole number fits in the text
			// mesh.
			_balanceField.maxChars = _balanceField.text.Length;

			_betField.text = MainScript.gameData.slotData.Bets.TotalBet.ToString();
			_betField.maxChars = _betField.text.Length;

			Payments.PaymentMenu activeMenu = Payments.PaymentManager.instance.activeMenu;
			// One row per no-money item; with zero items the array is empty and no rows are built,
			// though the template is left as it is.
			_items = new Popups.Items.QuickBuyItem[activeMenu.noMoneyItems.Count];
			if ( _items.Length > 0 ) {
				// The template itself becomes row 0, so the null check below skips cloning for it
				// and clones only rows 1 and up.
				_items[0] = _buyItemTemplate;

				int paymentIndex = 0;
				foreach( Payments.PaymentItem paymentItem in activeMenu.noMoneyItems ) {
					if ( _items[paymentIndex] == null ) {
						// Each clone sits 0.9 units lower per index, e.g. row 2 at the template's
						// y minus 1.8, and is reparented beside the template.
						_items[paymentIndex] = GOUtils.CloneGameObject( _buyItemTemplate.gameObject, _buyItemTemplate.transform.position.x, _buyItemTemplate.transform.position.y - paymentIndex * 0.9f, _buyItemTemplate.transform.position.z, false ).GetComponent<Popups.Items.QuickBuyItem>();
						_items[paymentIndex].gameObject.SetActive( true );
						_items[paymentIndex].transform.parent = _buyItemTemplate.transform.parent;
					}

					_items[paymentIndex].SetItemData( paymentItem );
					_items[paymentIndex].buyAction += BuyItemHandler;
					
					paymentIndex++;
				}
			}

			TrackersModel.Instance.DoTrack (new TrackParamsVO ("slot:no_coins:open", "slot"));

			ProcessPromo ();

		}

		/// <summary>
		/// The timer starts hidden and is shown only for a timed promo; the doubleBuy switch runs
		/// for any active promo, timed or not.
		/// </summary>
		private void ProcessPromo() {

			_timerPromo.SetActive (false);

			Payments.PaymentPromo activePromo = Payments.PaymentManager.instance.activePromo;
			if (activePromo != null) {

				if ( activePromo.timed ) {
					_timerPromo.SetActive (true);
					
					tk2dSlicedSprite timerPromoBg = _timerPromo.transform.Find ("Bg").GetComponent<tk2dSlicedSprite>();
					Vector2 dimensions = _popupBg.dimensions;
					dimensions.y += timerPromoBg.dimensions.y;
					_popupBg.dimensions = dimensions;
					
					// The timer background height is converted from sprite units to world units
					// plus a 0.1 gap, e.g. 40 × 0.01 + 0.1 = 0.5, and every row and the reduce
					// button move down by that much to make room.
					float height = timerPromoBg.dimensions.y * timerPromoBg.CurrentSprite.texelSize.y + 0.1f;
					foreach( Popups.Items.QuickBuyItem item in _items ) {
						GOUtils.AddObjectPosition( item.transform, 0, -height, 0 );
					}
					GOUtils.AddObjectPosition( _reduceRateButtonItem.transform, 0, -height, 0 );
					StartUpdateTimer();
				}

				switch (activePromo.menuName) {
				case "doubleBuy":
					foreach( Popups.Items.QuickBuyItem item in _items ) {
						item.EnableDoubleBuyView();
					}
					break;
				}
			}
		}

		/// <summary>
		/// Stopping first prevents a second loop if this is called again; the immediate update
		/// shows the countdown before the first one-second wait. Starting and stopping by name
		/// keeps the two calls matched.
		/// </summary>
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

		/// <summary>
		/// Re-checks promos on every tick; when none is active it queues a new no-money popup and
		/// closes this one, so the window is rebuilt for the current state.
		/// </summary>
		private void UpdateTimerDisplay() {
			Payments.PaymentManager.instance.CheckCurrentPromos ();
			Payments.PaymentPromo activePromo = Payments.PaymentManager.instance.activePromo;
			if (activePromo != null) {
				_timerValue.text = Payments.PaymentManager.instance.activePromo.GetTimeLeftString();
				_timerValue.maxChars = _timerValue.text.Length;
			} else {
				PopupManager.instance.AddPopup( new Popups.Data.NoMoneyPopupData() );
				CloseItemClickHandler();
			}
		}

		/// <summary>
		/// Rebuilds only when a promo is active after the change; a change that leaves no promo
		/// keeps this window open.
		/// </summary>
		private void PaymentMenuChangedEvent() {
			if (Payments.PaymentManager.instance.activePromo != null) {
				PopupManager.instance.AddPopup (new Popups.Data.NoMoneyPopupData ());
				CloseItemClickHandler ();
			}
		}

		/// <summary>
		/// The purchase is started before tracking; position is the index of the row whose data
		/// matches the bought item.
		/// </summary>
		private void BuyItemHandler( Payments.PaymentItem itemToBuy ) {

			Payments.PaymentManager.instance.PurchaseItem( itemToBuy, BuyItemCallback );

			System.Collections.Hashtable hash = new System.Collections.Hashtable();

			for( int i = 0; i < _items.Length; i++ ) {
				if ( _items[i].ItemData == itemToBuy ) {
					hash.Add( "position", i );
				}
			}
			
			hash.Add( "price", itemToBuy.price );
			hash.Add( "base_chips", itemToBuy.baseAmount );
			hash.Add( "total_chips", itemToBuy.totalAmount );
			hash.Add( "type", "coins" );
			hash.Add( "payment_service_id", itemToBuy.serviceId );
			TrackersModel.Instance.DoTrack (new TrackParamsVO ("slot:no_coins:buy", "slot", hash));

		}

		/// <summary>
		/// Stores only the outcome reported by PurchaseItem.
		/// </summary>
		private void BuyItemCallback( bool buyStatus ) {
			_wasBought = buyStatus;
		}
		
		/// <summary>
		/// Lowers the bet to fit the current coins, marks the static flag and closes the popup.
		/// </summary>
		private void ReduceButtonClick() {
			WAS_REDUCED = true;
			MainScript.gameData.slotData.Bets.SetReducedBet(MainScript.gameData.user.coins);
			TrackersModel.Instance.DoSimpleTrack ("slot:no_coins:decrease:bet", null, "slot");
			CloseItemClickHandler ();
		}

		/// <summary>
		/// _reduceRateButtonItem is assigned in Awake, so the guard skips unsubscribing, close
		/// tracking and timer stop when Awake never set it.
		/// </summary>
		protected override void OnDestroy()
		{
			// The first-offer check runs at most once per session across popups that share
			// MainScript.firstOfferTriggered, and only while a server connection object exists.
			if (ServerConnector.instance != null && !MainScript.firstOfferTriggered) {
				MainScript.firstOfferTriggered = true;
				Payments.PaymentManager.instance.LaunchCheckPromo();
			}
			if (_reduceRateButtonItem != null) {
				Payments.PaymentManager.instance.menuChangedEvent -= PaymentMenuChangedEvent;
				TrackersModel.Instance.DoTrack (new TrackParamsVO ( "slot:no_coins:close", "slot"));
				_reduceRateButtonItem.OnClick -= ReduceButtonClick;
				StopUpdateTimer();
			}
			base.OnDestroy ();
		}
	}
}
