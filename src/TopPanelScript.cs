/*
 * Drives the always-visible top bar: coin balance, level and XP bar, buy and sale buttons,
 * settings drop-down and lobby/rating buttons, plus two small tracking data types. Awake looks up
 * child objects. InitInstance and InitScreen then lay the bar out to the screen width, subscribe
 * to user-data, coin-particle and payment events, and route every child tk2dUIItem click through
 * one name switch. While enabled, two coroutines poll the payment manager: one sends a server menu
 * refresh every 10 seconds, the other checks promo state every second. Promo state swaps the buy
 * button's look and slides it aside for the sale button, while balance changes arrive through
 * UpdateDisplay and are either set at once or counted up through BaseCounter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Popups.Data.Offers;
using Payments;
using Holoville.HOTween;
using Holoville.HOTween.Core;

/*
 * Скрипт основной панели (баланс, меню и т.д.)
*/
public class TopPanelScript : GameScreenScript
{
	/// <summary>
	/// Seconds between server payment-menu refresh requests in RefreshPaymentMenu; the first
	/// request goes out only after one full pause.
	/// </summary>
	private const float PAYMENT_MENU_SYNC_TO_SERVER_PAUSE = 10f;
	/// <summary>
	/// Seconds between promo polls in RefreshPromoStatus; the first poll runs at once because that
	/// loop waits at its end.
	/// </summary>
	private const float PROMO_CHECK_STATUS_REFRESH_PAUSE  = 1f;

	/// <summary>
	/// Localization IDs for the buy button label; ProcessPromos switches between the normal and
	/// sale ID when general promo state changes.
	/// </summary>
	private const string BUY_BUTTON_NORMAL			   = "BUY_TOP_PANEL_BUTTON";
	private const string BUY_BUTTON_SALE 			   = "BUY_SALE_TOP_PANEL_BUTTON";
	/// <summary>
	/// Sprite names for the buy button's up and down states, chosen in ProcessPromos alongside the
	/// label IDs.
	/// </summary>
	private const string BUY_NORMAL_UP_SPRITE  		   = "ButtonBuyUp";
	private const string BUY_NORMAL_DOWN_SPRITE		   = "ButtonBuyDown";
	private const string BUY_SALE_UP_SPRITE  		   = "sale_up";
	private const string BUY_SALE_DOWN_SPRITE		   = "sale_down";

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null whenever no panel exists.
	/// </summary>
	public static TopPanelScript instance;

	private GameObject _debugInfo;

	/// <summary>
	/// Whether a general promo was active at the last check; ProcessPromos redraws the buy button
	/// only when the current state differs from this.
	/// </summary>
	private bool _lastPromoStatus;

	// Блок уровня
	private tk2dTextMesh _levelInfo;
	/// <summary>
	/// Added as a component in InitInstance and sized in RalignElementsToScreen, which passes
	/// _minBar and _maxBar to its InitPogressBar.
	/// </summary>
	private ProgressBarClippedEffect _xpBar;
 	private int _minBar = 16;
	private int _maxBar = 309;
	
	// Блок меню справа
	private Transform lobbyButton;
	private Transform ratingButton;
	private Transform settingsMenu;
	/// <summary>
	/// Armed only while the settings drop-down is open; Update then closes the drop-down on the
	/// next mouse release outside its controls.
	/// </summary>
	private bool checkTouchOnUpdate;
	
	// Баланс
	private tk2dUIUpDownButton _buyButton;
	/// <summary>
	/// Light animation on the buy button, hidden in Awake and shown by RefreshPromoStatus once a
	/// general promo is active.
	/// </summary>
	private tk2dSpriteAnimator _buyButtonAnimator;

	private tk2dTextMesh _ballanceValue;
	private BaseCounter _balanceCounter;
	private BaseCounterTextFieldController _balanceCounterTextController;
	private bool _balanceInit = false;
	/// <summary>
	/// Balance last shown; -1 means nothing shown yet, which makes UpdateCoins write the first
	/// value without a count-up.
	/// </summary>
	private double _prewBalanceValue = -1;

	private FreeSpinsPlate _freeSpinsPlate;
	public FreeSpinsPlate FreeSpinsPlate{
		get{ return _freeSpinsPlate; }
	}

	/// <summary>
	/// Keeps further coin particles reaching the balance text from starting a second pulse sequence
	/// while one is running.
	/// </summary>
	private bool _balanceTextAnimated = false;

	/// <summary>
	/// Index of the next sound in BALANCE_ADD_COINS_SOUNDS, which also counts the pulses of the
	/// current sequence.
	/// </summary>
	private int _animBalanceCount = 0;
	/// <summary>
	/// One sound per pulse, in order; the array length, five, sets how many pulses AnimateBalance
	/// plays.
	/// </summary>
	private string[] BALANCE_ADD_COINS_SOUNDS = {"balance_coins_add_1", 
		"balance_coins_add_2", 
		"balance_coins_add_3", 
		"balance_coins_add_4", 
		"balance_coins_add_5"
	};
	
	// Срабатывает при нажатии на дебаг
	private int _debugButtonCounter = 0;
	/// <summary>
	/// realtimeSinceStartup of the previous debug-button click, used to decide whether the next
	/// click follows quickly enough to count.
	/// </summary>
	private float _debugButtonLastClickTime = 0.0f;

	// Trail
	private Transform _effectTrail;
	private ParticleSystem _effectParticles;

	/// <summary>
	/// Buy button x positions with and without the sale button; both are computed in
	/// RalignElementsToScreen and used as tween targets by ProcessPersonalPromo.
	/// </summary>
	private float _buyButtonSaleX;
	private float _buyButtonOriginX;

	/// <summary>
	/// Balance text x positions matching the two buy button positions above.
	/// </summary>
	private float _balanceFieldOriginX;
	private float _balanceFieldSaleX;

	/// <summary>
	/// Refers to the balance text, not its parent field; this is the object ProcessPersonalPromo
	/// slides.
	/// </summary>
	private Transform _balanceField;
	
	// Sale button
	private tk2dUIItem _saleButton;

	// Debug
	private tk2dTextMesh _debugPromoTimerText;
	
	#region initialization
    /// <summary>
    /// Resolves children by path, so renaming children in the prefab breaks these lookups with a
    /// null reference. The balance counter and its text controller are added here and bound to the
    /// balance text before any coin update can arrive.
    /// </summary>
    protected override void Awake()
	{    
		base.Awake();
		_destoyOnRestart = true;
		
		_debugButtonCounter = 0;
        instance = this;

        _ballanceValue = transform.Find("BalanceField/BalanceText").GetComponent<tk2dTextMesh>();
		_balanceCounter = gameObject.AddComponent<BaseCounter>();
		DontDestroyOnLoad(_balanceCounter);
		_balanceCounterTextController = gameObject.AddComponent<BaseCounterTextFieldController>();
		DontDestroyOnLoad(_balanceCounterTextController);
		_balanceCounterTextController.Init(_balanceCounter, _ballanceValue);
		
		// Resets the sentinel so the first coin update after a restart shows the value directly.
		_prewBalanceValue = -1;

        lobbyButton = transform.Find("LobbyButton");
        ratingButton = transform.Find("RatingButton");
        settingsMenu = transform.Find("SettingsDropDown");
		
		_buyButton = transform.Find("BalanceField/BuyButton").GetComponent<tk2dUIUpDownButton>();
		_buyButtonAnimator = _buyButton.transform.Find("BuyButtonLight").GetComponent<tk2dSpriteAnimator>();
		_buyButtonAnimator.gameObject.SetActive(false);

		
		_saleButton = transform.Find("BalanceField/SaleButton").GetComponent<tk2dUIItem>();

		_balanceField = transform.Find("BalanceField/BalanceText");

		_debugPromoTimerText = (transform.Find ("DebugPromoTimer").GetComponent<tk2dTextMesh>());
		_debugPromoTimerText.text = "no promo";
		// The timer text is still rewritten every second by RefreshPromoStatus while hidden.
		_debugPromoTimerText.gameObject.SetActive (false);
    }
	
	void Start()
	{
		// Shown only by the rapid-click sequence on DebugWindowButton in TopPanelButtonClick.
		_debugInfo = transform.Find("DebugInfo").gameObject;
		_debugInfo.SetActive(false);
		
	}

    /// <summary>
    /// Closes the settings drop-down after a tap elsewhere. On mouse release it casts a ray 5 units
    /// along the panel's forward axis, starting 3 units in front of its z at the pointer's world
    /// position. A hit on the about, settings or toggle object leaves the menu to those objects'
    /// click handlers. The flag is cleared first, so each opening checks only one release.
    /// </summary>
    void Update()
	{
		if (checkTouchOnUpdate && Input.GetMouseButtonUp(0))
        {
			checkTouchOnUpdate = false;

			Vector3 origin = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Vector3 start = new Vector3(origin.x, origin.y, transform.position.z - 3f);
			RaycastHit[] hits = Physics.RaycastAll(start, transform.forward, 5f);
			if (hits.Length > 0)
			{
				foreach (RaycastHit hit in hits)
				{
					string hitName = hit.collider.gameObject.name;
					if (hitName == "AboutButton" || hitName == "SettingsButton" || hitName == "SettingsMenu")
					{
						return;
					}
				}
			}
			settingsMenu.gameObject.SetActive(false);
        }
    }
	
	public void ExternalInit()
	{
		RequestInitialization();
	}
	
	/// <summary>
	/// Resolves the level, XP and free-spins parts and subscribes UpdateDisplay to user data
	/// changes; OnDestroy removes that subscription.
	/// </summary>
	protected override void InitInstance()
	{
		base.InitInstance();
		_levelInfo = transform.Find("UserLevelField/SlotLevel").GetComponent<tk2dTextMesh>();

		_xpBar = transform.Find("UserLevelField").gameObject.AddComponent<ProgressBarClippedEffect>();
		_effectTrail = transform.Find("UserLevelField/EffectTrail");
		_effectParticles = _effectTrail.gameObject.GetComponentInChildren<ParticleSystem>();
		_effectParticles.renderer.sortingOrder = 7;
		// The trail starts hidden and is handed to the XP bar in RalignElementsToScreen.
		_effectTrail.gameObject.SetActive(false);

		_freeSpinsPlate = transform.Find("Freespins").GetComponent<FreeSpinsPlate>();
			
		MainScript.gameData.user.dataUpdateEvent += new UserDataUpdateHandler(UpdateDisplay);
		
		SetSortingLayer("MostTop");
	}
	
	public override void InitScreen(MainScript mainScriptInstance)
	{
		base.InitScreen(mainScriptInstance);
		// Layout must run before the balance text position is registered with
		// CoinsParticleController below, because it moves the balance text; registering first
		// would aim coin particles at the old spot.
		RalignElementsToScreen();
		
		CoinsParticleController.Instance.registerTargets(ParticleTargetsConstant.TOP_PANEL_BALANCE_TEXT, _ballanceValue.transform.position);
		CoinsParticleController.Instance.TargetAchievedEvent += new CoinsParticleController.TargetAchievedEventHandler(ParticleTargetAchievedBalanceTextHandler);
		
		tk2dUIItem[] uiItems = gameObject.GetComponentsInChildren<tk2dUIItem>();
		
		for (int i = 0; i < uiItems.Length; i++)
		{
			// Every clickable child, including the drop-down's nested buttons, reports to
			// TopPanelButtonClick, which tells them apart by GameObject name.
			uiItems[i].OnClickUIItem += (delegate(tk2dUIItem uiItem)
			{
				TopPanelButtonClick(uiItem);
			});
		}
		
		settingsMenu.gameObject.SetActive(false);
		// The lobby button starts hidden; GameModeEnable shows it when a slot opens.
		SetEnabledStatusForButton(lobbyButton.gameObject, false);


		// Seeds the last status so that ProcessPromos reacts only to later changes of general
		// promo state.
		_lastPromoStatus = PaymentManager.instance.activePromo != null;

		// Both handlers are removed in OnDestroy; ProcessPromos also runs every second from
		// RefreshPromoStatus, so the event only makes the redraw sooner.
		PaymentManager.instance.menuChangedEvent += ProcessPromos;
		PaymentManager.instance.personalPromoChangedEvent += ProcessPersonalPromo;

	}

	/// <summary>
	/// Starts both polling loops each time the object is enabled; Unity stops a GameObject's
	/// coroutines when it is deactivated, so re-enabling does not stack copies.
	/// </summary>
	void OnEnable() {
		StartCoroutine (RefreshPaymentMenu ());
		StartCoroutine (RefreshPromoStatus ());
	}
	
	private IEnumerator RefreshPaymentMenu()
	{
		while (true)
		{
			yield return new WaitForSeconds(PAYMENT_MENU_SYNC_TO_SERVER_PAUSE);
			ServerConnector.instance.SendRequest(new RefreshPaymentMenuRequest());
			// Reduces to "not a first-login user, or the first offer already triggered", which
			// holds back promo checks for a new user until the lobby button click sets
			// firstOfferTriggered.
			if (!MainScript.firstLoginUser || (MainScript.firstLoginUser && MainScript.firstOfferTriggered))
			{
				RequestOffersTrigger();
			}
		}
	}

	private void RequestOffersTrigger()
	{
		PaymentManager.instance.LaunchCheckPromo();
	}

	/// <summary>
	/// Refreshes general promo state, lights the buy button when a promo is active, redraws it
	/// through ProcessPromos, then refreshes the personal promo and writes its remaining time to
	/// the debug timer text.
	/// </summary>
	private IEnumerator RefreshPromoStatus() {

		while(true)
		{
			// Skips the work but keeps looping while either manager is missing, so polling resumes
			// once both exist.
			if(MainScript.instance != null && PaymentManager.instance != null) 
			{
				PaymentManager.instance.CheckCurrentPromos();

				if(PaymentManager.instance.activePromo != null)
				{
					_buyButtonAnimator.gameObject.SetActive(true);
					_buyButtonAnimator.Play();
				}

				ProcessPromos();

				//personal
				PaymentManager.instance.CheckPersonalPromo();
                
				if (PaymentManager.instance.personalPromo != null) {
					_debugPromoTimerText.text = PaymentManager.instance.personalPromo.GetTimeLeftString ();
				} else {
					_debugPromoTimerText.text = "no offer";
				}
			}
			yield return new WaitForSeconds(PROMO_CHECK_STATUS_REFRESH_PAUSE);
		}
	}

	/// <summary>
	/// Acts only on a change of general promo state. Going from no promo to an active one sets the
	/// sale sprites and label ID and, in the lobby with a new promo, queues a payment menu popup
	/// built with false; going back restores the normal sprites and ID.
	/// </summary>
	private void ProcessPromos()
	{
		bool newStatus = PaymentManager.instance.activePromo != null;
		if(newStatus != _lastPromoStatus)
		{
			_lastPromoStatus = newStatus;

			//update images
			tk2dSlicedSprite upSprite = _buyButton.upStateGO.GetComponent<tk2dSlicedSprite>();
			tk2dSlicedSprite downSprite = _buyButton.downStateGO.GetComponent<tk2dSlicedSprite>();
			
			Localization.LocalizedTextMesh buttonLabel = _buyButton.transform.Find("_0_title").GetComponent<Localization.LocalizedTextMesh>();

			if(PaymentManager.instance.activePromo != null)
			{
				upSprite.SetSprite(BUY_SALE_UP_SPRITE);
				downSprite.SetSprite(BUY_SALE_DOWN_SPRITE);
				buttonLabel.LOCALIZATION_ID = BUY_BUTTON_SALE;
				// The queue check avoids adding a second payment popup while one, such as the one
				// LobbyModeEnable adds, is still waiting.
				if (MainScript.gameData.CurrentState.Equals ("lobby") && PaymentManager.instance.hasNewPromo && !PopupManager.instance.HasPopupInQuery("PaymentMenuPopup"))
					PopupManager.instance.AddPopup (new Popups.Data.PaymentMenuPopupData (false));
			} else	{
				upSprite.SetSprite(BUY_NORMAL_UP_SPRITE);
				downSprite.SetSprite(BUY_NORMAL_DOWN_SPRITE);
				buttonLabel.LOCALIZATION_ID = BUY_BUTTON_NORMAL;
			}
			
			buttonLabel.RefreshContent();
			
		}
	}
	
	/// <summary>
	/// Dispatches every top-bar click by the clicked object's name; names not listed are ignored.
	/// </summary>
	private void TopPanelButtonClick(tk2dUIItem uiItem)
    {
		switch(uiItem.gameObject.name)
		{
			case "LobbyButton":
					// Lets RefreshPaymentMenu and LobbyModeEnable start promo checks for a
					// first-login user from now on.
					MainScript.firstOfferTriggered = true;
					SetEnabledStatusForButton(lobbyButton.gameObject, false);
					pMainScript.GoToLobby();
					break;
			case "SettingsButton":
					PopupManager.instance.AddPopup(new Popups.Data.SettingsPopupData());
					settingsMenu.gameObject.SetActive(false);
					checkTouchOnUpdate = false;
					break;
			case "AboutButton":
					PopupManager.instance.AddPopup(new Popups.Data.AboutPopupData());
					settingsMenu.gameObject.SetActive(false);
					checkTouchOnUpdate = false;
					break;
			case "SettingsMenu":
					settingsMenu.gameObject.SetActive(!settingsMenu.gameObject.activeSelf);
					// Arms the outside-tap check only when the toggle has just opened the menu,
					// and tracks the opening with Place.TOP_PANEL.
					checkTouchOnUpdate = settingsMenu.gameObject.activeSelf;
					if (checkTouchOnUpdate) {
						TrackersModel.Instance.DoSimpleTrack("settings:menu:open", null, Place.TOP_PANEL);
					}
					break;
			case "RatingButton":
					PopupManager.instance.AddPopup(new Popups.Data.GameLeadersPopupData());
					break;
			case "BuyButton":
					PopupManager.instance.AddPopup(new Popups.Data.PaymentMenuPopupData(true));
					break;
			case "SaleButton":
					OfferPopupCreator.AutoOpenOfferPopup();
					break;
			// Clicks count only while each follows the previous one within 0.4 seconds, and a
			// slower click resets the count. The first click leaves the count at 0, so reaching 14
			// and showing the info panel takes 15 quick clicks in a row; further clicks pass 14
			// and do not retrigger until a reset.
			case "DebugWindowButton":
					if (Time.realtimeSinceStartup < _debugButtonLastClickTime + 0.4f)
					{
						_debugButtonCounter++;
						if (!_debugInfo.activeSelf && _debugButtonCounter == 14)
						{
							_debugInfo.SetActive(true);
							_debugInfo.GetComponent<DebugInfoScript>().UpdateInfo();
						}
					}
					else
					{
						_debugButtonCounter = 0;
					}
					_debugButtonLastClickTime = Time.realtimeSinceStartup;
					break;
		}
    }
	
	/// <summary>
	/// Coins, level and XP events each refresh their own display; other update types are ignored.
	/// </summary>
	public void UpdateDisplay(UserDataUpdateType type)
	{
		if (type == UserDataUpdateType.COINS)
		{
			UpdateCoins(MainScript.gameData.user.coins);
		}
		else if (type == UserDataUpdateType.LEVEL)
		{
			_levelInfo.text = MainScript.gameData.user.level.id.ToString();
		}
		else if (type == UserDataUpdateType.XP)
		{
			_xpBar.UpdateProgress(MainScript.gameData.user.GetXpProgress());
		}
	}

	/// <summary>
	/// Sets both the object and its collider so the button neither shows nor takes raycasts.
	/// </summary>
	public void SetEnabledStatusForButton(GameObject targetButton, bool targetStatus)
	{
		targetButton.SetActive(targetStatus);
		targetButton.collider.enabled = targetStatus;
	}

	/// <summary>
	/// Shows the lobby button, records the state as "world_" plus the slot name and tracks the load
	/// time as real-time seconds since MainScript.SLOT_STARTED_LOAD.
	/// </summary>
	public void GameModeEnable()
	{
		gameObject.SetActive(true);
		lobbyButton.gameObject.SetActive(true);
		lobbyButton.gameObject.collider.enabled = true;
		MainScript.gameData.CurrentState = "world_" + MainScript.gameData.slotData.slotDescription.name;

		float slotDownloadTime = Time.realtimeSinceStartup - MainScript.SLOT_STARTED_LOAD;
		TrackersModel.Instance.DoSimpleTrack("slot:open:complete", new System.Collections.Hashtable { { "slot", MainScript.gameData.slotData.slotDescription.name }, { "downloadTime", slotDownloadTime } }, Place.SLOT);
	}

	/// <summary>
	/// Opens at most one promo popup on entering the lobby: a new personal promo takes precedence
	/// over a new general promo.
	/// </summary>
	public void LobbyModeEnable()
	{
		gameObject.SetActive(true);
		// Must be set before ProcessPersonalPromo runs, since that method opens the offer popup
		// only when the state is "lobby".
		MainScript.gameData.CurrentState = "lobby";
		ratingButton.gameObject.SetActive(true);
		ratingButton.gameObject.collider.enabled = true;

		//check personal promo
		ProcessPersonalPromo();

		//check if any promos are active now
		if(PaymentManager.instance.hasNewPersonalPromo)
		{
			Debug.LogWarning("HAS PERSONAL PROMO: " + PaymentManager.instance.personalPromo.name + ", active: " + PaymentManager.instance.personalPromo.IsActive() + "; //" + PaymentManager.instance.personalPromo.GetTimeLeftString());
			OfferPopupCreator.AutoOpenOfferPopup();
		}
		else if (PaymentManager.instance.hasNewPromo)
		{   
			//show promo popup
			PopupManager.instance.AddPopup(new Popups.Data.PaymentMenuPopupData(false));
		}

		// Same gating as in RefreshPaymentMenu, with the operands in the other order.
		if ((MainScript.firstLoginUser && MainScript.firstOfferTriggered) || !MainScript.firstLoginUser)
		{
			RequestOffersTrigger();
		}
		
	}
	

	/// <summary>
	/// Shows or hides the sale button to match the personal promo and slides the buy button and
	/// balance text over 0.5 seconds between their sale and original x. Tweens, and in the lobby
	/// the offer popup for a new personal promo, start only when the buy button is not already at
	/// its target x, so calls in a settled state start nothing new.
	/// </summary>
	private void ProcessPersonalPromo()
	{
		if(PaymentManager.instance.personalPromo != null)
		{
			_saleButton.gameObject.SetActive(true);

			if (_buyButton.transform.position.x != _buyButtonSaleX)
			{
				HOTween.To(_buyButton.transform, 0.5f, "position", new Vector3(_buyButtonSaleX, _buyButton.transform.position.y, _buyButton.transform.position.z));
				HOTween.To(_balanceField, 0.5f, "position", new Vector3(_balanceFieldSaleX, _balanceField.position.y, _balanceField.position.z));

				if(MainScript.gameData.CurrentState == "lobby" && PaymentManager.instance.hasNewPersonalPromo)
				{
					OfferPopupCreator.AutoOpenOfferPopup();
				}
			}

		}
		else
		{
			_saleButton.gameObject.SetActive(false);
			
			if (_buyButton.transform.position.x != _buyButtonOriginX)
			{
				HOTween.To(_buyButton.transform, 0.5f, "position", new Vector3(_buyButtonOriginX, _buyButton.transform.position.y, _buyButton.transform.position.z));
				HOTween.To(_balanceField, 0.5f, "position", new Vector3(_balanceFieldOriginX, _balanceField.position.y, _balanceField.position.z));
			}
		}
	}
	
	public void LobbyModeDisable()
	{
		settingsMenu.gameObject.SetActive(false);
		// The menu was just closed, so this disarms the outside-tap check.
		checkTouchOnUpdate = settingsMenu.gameObject.activeSelf;
		SetEnabledStatusForButton(ratingButton.gameObject, false);
	}

	public void StopBalanceCounter()
	{
		// UpdateCoins calls StopWork with false instead; this public stop passes true.
		_balanceCounter.StopWork(true);
	}
	
	/// <summary>
	/// Stops the polling loops and removes every subscription made in InitInstance and InitScreen.
	/// PaymentManager may already be gone during teardown, hence its null check; removing a newly
	/// built delegate works because delegates compare equal by target and method.
	/// </summary>
	protected override void OnDestroy()
	{
		StopAllCoroutines ();

		instance = null;

		Debug.LogWarning ("OnDestroy: MS " + MainScript.instance + ", PM " + PaymentManager.instance);
		if (PaymentManager.instance != null) {
			Debug.LogWarning ("UNSUBSCRIBE FROM PAYMENTS");
			PaymentManager.instance.menuChangedEvent -= ProcessPromos;
			PaymentManager.instance.personalPromoChangedEvent -= ProcessPersonalPromo;

		} 

		MainScript.gameData.user.dataUpdateEvent -= new UserDataUpdateHandler(UpdateDisplay);
		CoinsParticleController.Instance.TargetAchievedEvent -= new CoinsParticleController.TargetAchievedEventHandler(ParticleTargetAchievedBalanceTextHandler);
		
		base.OnDestroy();
	}
	#endregion
	
	#region updatePart
	/// <summary>
	/// Runs each time a coin particle reaches the balance text target; only the first arrival while
	/// no sequence runs starts the pulses.
	/// </summary>
	private void ParticleTargetAchievedBalanceTextHandler()
	{
		if(!_balanceTextAnimated)
		{
			AnimateBalance();
			_balanceTextAnimated = true;
		}
	}
	
	/// <summary>
	/// Scales the balance text to 1.5 over 0.25 seconds and plays the next sound; restBalance
	/// scales it back over 0.25 seconds and calls this again. Five sounds give five pulses, about
	/// 2.5 seconds, and the sixth call resets the counter and guard flag.
	/// </summary>
	private void AnimateBalance()
	{
		if(_animBalanceCount < BALANCE_ADD_COINS_SOUNDS.Length)
		{
			HOTween.To(_ballanceValue.transform, 0.25f, new TweenParms().Prop("localScale", new Vector3(1.5f, 1.5f, 1f)).OnComplete(new TweenDelegate.TweenCallback(restBalance)));
			playCoinsAddedSound();
		}
		else
		{
			_animBalanceCount = 0;
			_balanceTextAnimated = false;
		}
	}
	
	/// <summary>
	/// Second half of each pulse; its completion callback loops back into AnimateBalance.
	/// </summary>
	private void restBalance()
	{
		HOTween.To(_ballanceValue.transform, 0.25f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).OnComplete(new TweenDelegate.TweenCallback(AnimateBalance)));
	}
	
	private void playCoinsAddedSound()
	{
		// The index stays in range because AnimateBalance compares it with the array length before
		// calling this.
		SoundManager.Instance.playSfx(BALANCE_ADD_COINS_SOUNDS[_animBalanceCount]);
		_animBalanceCount++;
	}
	
	/// <summary>
	/// Ignores repeats and negative values. The first value or any drop goes straight to the text
	/// with a "$ " prefix; a rise counts up from the old value, so 1000 to 1500 starts the counter
	/// at 1000 with 1500 as its target, while 1500 to 800 shows 800 at once.
	/// </summary>
	private void UpdateCoins(double value)
	{
		if (value == _prewBalanceValue || value < 0)
		{
			return;
		}

		// Stops any count-up still running before the new value is applied.
		_balanceCounter.StopWork(false);
		if (value < _prewBalanceValue || _prewBalanceValue == -1)
		{
			_ballanceValue.text = "$ " + StringUtils.GetStringWithSeparator(value, 3, " ");
		}
		else
		{
			_balanceCounter.CurrentValue = _prewBalanceValue;
			_balanceCounterTextController.SetValue(value, false);
		}
		

		_prewBalanceValue = value;
	}
	
	/// <summary>
	/// Stretches the background to the screen width and places every element from the screen edges.
	/// Sprite dimensions are in texels, so world widths are multiplied by ppg; modifier, one
	/// two-hundredth of the screen width, is the common gap. Also stores the x positions
	/// ProcessPersonalPromo tweens between.
	/// </summary>
	private void RalignElementsToScreen()
	{
		//BACKING
		float screenWidth = MainScript.WorldScreenRectangle.width;
		tk2dSlicedSprite backing = transform.Find("TopPanelBg").GetComponent<tk2dSlicedSprite>();
		// Texels per world unit: a texel size of 0.01 gives ppg 100, so a 12-unit screen yields a
		// 1200-texel background.
		float ppg = 1f / backing.CurrentSprite.texelSize.x;
		Vector2 v = backing.dimensions;
		v.x = screenWidth * ppg;
		backing.dimensions = v;

		//RIGHT PART
		float rightDownPos = MainScript.WorldScreenRectangle.xMax;
		float leftDownPos = MainScript.WorldScreenRectangle.xMin;		
		float modifier = screenWidth / 200f;

		
		Transform settingsToggle = transform.Find("SettingsMenu");
		// The toggle sits flush with the right screen edge and the drop-down one gap to its left.
		GOUtils.SetGlobalX(settingsToggle, rightDownPos - settingsToggle.gameObject.collider.bounds.size.x * 0.5f);
		GOUtils.SetGlobalX(settingsMenu, settingsToggle.position.x - modifier);

		// Rating and lobby buttons share the same spot flush with the left screen edge.
		GOUtils.SetGlobalX(ratingButton, leftDownPos + ratingButton.gameObject.collider.bounds.size.x * 0.5f);
		GOUtils.SetGlobalX(lobbyButton, leftDownPos + lobbyButton.gameObject.collider.bounds.size.x * 0.5f);

		//XP BAR
		float xpBarPos = leftDownPos + screenWidth * 0.6f;

		// The XP bar sits at 60% of the screen width from the left edge.
		GOUtils.SetGlobalX(_xpBar.transform, xpBarPos);
		
		//LINE BAR
		float lineBarLeftPos = settingsToggle.gameObject.collider.bounds.center.x - settingsToggle.gameObject.collider.bounds.size.x * 0.5f - 1.5f * modifier;
		
		//CALC BAR WIDTH AND SCALE
		float lineBarWidth = lineBarLeftPos - xpBarPos - 0.38f;
		
		tk2dSlicedSprite lvlBar = _xpBar.transform.Find("LevelProgressPad").GetComponent<tk2dSlicedSprite>();
		v = lvlBar.dimensions;
		// The pad fills from the XP bar to just left of the settings toggle, less 0.38 units; the
		// new-to-old width ratio later stretches LevelLine, so a pad going from 200 to 300 texels
		// scales the line by 1.5.
		float prevLvlBarWidth = v.x;
		v.x = lineBarWidth * ppg;
		float lvlBarScale = v.x / prevLvlBarWidth;
		lvlBar.dimensions = v;


		//Debug window button
		tk2dUIItem debugButton = transform.Find("DebugWindowButton").GetComponent<tk2dUIItem>();

		BoxCollider buttonCollider = debugButton.collider as BoxCollider;
		Vector3 cv = buttonCollider.size;
		// An invisible hit area: the collider spans half the pad's width, the button moves half a
		// pad width right of the pad's pivot, and its sprites get zero alpha below.
		cv.x = lvlBar.dimensions.x * 0.5f / ppg;
		buttonCollider.size = cv;

		GOUtils.SetGlobalPosTo(debugButton.gameObject, lvlBar.transform.position.x + lvlBar.renderer.bounds.size.x * 0.5f, lvlBar.transform.position.y, 0f, ModifyConstants.XY);

		tk2dBaseSprite[] spr = debugButton.gameObject.GetComponentsInChildren<tk2dBaseSprite>();
		Color nc = new Color(0f, 0f, 0f, 0f);
		for (int i = 0; i < spr.Length; i++)
			spr[i].color = nc;

		//LINE BAR scale
		GOUtils.SetObjectScale(_xpBar.transform.Find("LevelLine"), lvlBarScale, 1f, 1f, ModifyConstants.X);
		GOUtils.SetGlobalX(_xpBar.transform.Find("LevelLine"), lvlBar.transform.position.x + lineBarWidth * 0.5f - 0.01f);


		//IMG COINS
		Transform coinsLogo = transform.Find("BalanceField/FieldGraphic/CoinLogo");
		//SET NORMAL POS
		GOUtils.SetGlobalX(coinsLogo, lobbyButton.position.x + lobbyButton.gameObject.collider.bounds.size.x * 0.5f + coinsLogo.gameObject.renderer.bounds.size.x * 0.5f + modifier);

		//BALANCE FIELD POS
		Transform balanceFieldBg = coinsLogo.parent.Find("BalanceBg");
		// The balance background starts at the coin logo's x.
		GOUtils.SetGlobalX(balanceFieldBg, coinsLogo.position.x);


		// BUY BTN
		Transform buyButton = transform.Find("BalanceField/BuyButton");
		// The buy button sits one and a half gaps left of the XP bar; this x becomes its original
		// position.
		GOUtils.SetGlobalX(buyButton, _xpBar.transform.position.x - buyButton.collider.bounds.size.x * 0.5f - 1.5f * modifier);

		_buyButtonOriginX = buyButton.transform.position.x;		

		// SALE BTN
		Transform saleButton = transform.Find("BalanceField/SaleButton");
		GOUtils.SetGlobalX(saleButton, _xpBar.transform.position.x - saleButton.collider.bounds.size.x * 0.5f - 1.5f * modifier);

		// The sale button takes the buy button's spot, and the buy button's sale x moves left by
		// the sale button's width plus the same gap, so the two sit side by side.
		_buyButtonSaleX = _buyButtonOriginX - saleButton.collider.bounds.size.x - 1.5f * modifier;

		//BALANCE FIELD 
		lvlBar = balanceFieldBg.gameObject.GetComponent<tk2dSlicedSprite>();
		v = lvlBar.dimensions;
		// The balance background stretches from the coin logo to the buy button.
		v.x = (buyButton.position.x - coinsLogo.position.x) * ppg;
		lvlBar.dimensions = v;

		Transform balanceText = transform.Find("BalanceField/BalanceText");
		float rightEdge = coinsLogo.position.x + coinsLogo.renderer.bounds.size.x * 0.5f + modifier;
		float leftEdge = buyButton.position.x - buyButton.collider.bounds.size.x * 0.5f - modifier;
		// Centres the text between the logo's right edge and the buy button's left edge, each with
		// one gap of margin.
		float centerValue = rightEdge + (leftEdge - rightEdge) * 0.5f;
		GOUtils.SetGlobalX(balanceText, centerValue);

		_balanceFieldOriginX = balanceText.position.x;
		// In sale layout the field loses the buy button's shift on its right, so the text moves
		// half of it to stay centred: a 2-unit shift moves the text 1 unit left.
		_balanceFieldSaleX = _balanceFieldOriginX - (_buyButtonOriginX - _buyButtonSaleX) * 0.5f;

		// BUY BUTTON WIDTH
		BoxCollider bc = buyButton.collider as BoxCollider;
		Vector3 nv = bc.size;
		
		// Widens the buy button collider leftward to the coin logo's left edge, so taps on the
		// whole balance field open the payment menu; the new centre puts the right edge at half
		// the old width.
		float newWidth = leftEdge + nv.x - (coinsLogo.position.x - coinsLogo.renderer.bounds.size.x * 0.5f);
		float newXCenter = -newWidth * 0.5f + nv.x * 0.5f;
		nv.x = newWidth;
		bc.size = nv;
		nv = bc.center;
		nv.x = newXCenter;
		bc.center = nv;


		GOUtils.SetGlobalX(_debugPromoTimerText.transform, _buyButtonOriginX + 3f);

		_xpBar.InitPogressBar(_xpBar.transform.Find("LevelLine"), _minBar, _maxBar, true, _effectTrail);
		
	}
	#endregion
}
/// <summary>
/// Tracking parameters (event name, place and optional payload) set once in the constructor and
/// read-only afterwards.
/// </summary>
public class TrackParamsVO{
	
	private string _trackEvent;
	
	private string _place;
	private Hashtable _payload;
	
	/// <summary>
	/// place defaults to an empty string and payload to null.
	/// </summary>
	public TrackParamsVO(string trackEvent, string place = "", Hashtable payload = null)
	{
		this._trackEvent = trackEvent;
		this._place = place;
		this._payload = payload;
	}
	
	public string TrackEvent{
		get{ return _trackEvent; }
	}
	
	public string Place{
		get{ return _place; }
	}
	public Hashtable Payload{
		get{ return _payload; }
	}
}
// Место в интерфейсе, где используется метод
public class Place{
	//Important! Not modif
	public const string TOP_PANEL 			= "top_panel";
	/// <summary>
	/// Like TOP_PANEL, these are place values passed to TrackersModel.DoSimpleTrack, as SLOT is for
	/// slot-open tracking in GameModeEnable.
	/// </summary>
	public const string LOBBY 				= "lobby";
	public const string TAKE_GIFTS 			= "take_gifts";
	public const string SEND_GIFTS 			= "send_gifts";
	public const string SLOT				= "slot";
	public const string SETTINGS			= "settings";
	public const string STARTUP				= "startup";
}
