/*
 * Runs the lobby's two-ring fortune wheel. A tap or downward swipe spends one free spin locally
 * and asks the server for a result. The reply loads both rings' winning data and starts them
 * spinning, and a second tap or a 5 second timer stops them. When both rings report STOPPED, the
 * display, coins and spin count are refreshed, analytics are sent and any unlocked-slot popup is
 * shown. With no spins left, a countdown replaces the button; at zero it requests a lobby refresh
 * whose reply restores the spin count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Localization;

public class WheelScript : AdvancedMonoBehaviour, IDynamicTextContainer {

	public event WheelEventHandler wheelEvent;

	//localization constants
	private const string SPIN_BTN_TITLE = "WHEEL_SPIN_BUTTON_TITLE";
	private const string STOP_BTN_TITLE = "WHEEL_STOP_BUTTON_TITLE";

	private DynamicTextHelper _dynTextManager;

	public GameObject innerSectorPrefab;
	public GameObject outerSectorPrefab;

	private Vector2 touchPos = new Vector2 (0, 0);

	private SingleWheel _innerWheel;
	private SingleWheel _outerWheel;

	private tk2dTextMesh _spinsAmount;
	private tk2dTextMesh _timerText;

	private GameObject _spinButtonContainer;
	private GameObject _spinTimer;
	private tk2dTextMesh _spinButtonTitle;
	private tk2dTextMesh _spinButtonDisabledTitle;
	private tk2dUIItem _spinButtonItem;

	/// <summary>
	/// _spining is set from the click until both rings stop; _hasReply is set once the server
	/// result arrives, and it enables the Stop action.
	/// </summary>
	private bool _spining;
	private bool _hasReply;
	private bool _timerUpdating;

	/// <summary>
	/// Slot unlock received with a spin result. It is shown when the wheels stop, or handed to
	/// gameData if this object is destroyed first.
	/// </summary>
	private SlotOpenCommand _openSlotOnStop;

	private int _currentWheelSpins;

	/// <summary>
	/// Reported in the finish analytics as way 1 when the player stopped the wheels and 0 when the
	/// timer did.
	/// </summary>
	private bool _stopClicked;

	/// <summary>
	/// Default English texts for the spin and stop keys, stored under the WheelOfFortune
	/// dictionary.
	/// </summary>
	public Dictionary<string, string> GetDynamicTextsDictionary(){
		Dictionary<string,string> dict = new Dictionary<string, string>();
		dict.Add(SPIN_BTN_TITLE, "Spin");
		dict.Add(STOP_BTN_TITLE, "Stop");
		return dict;
	}

	public string GetDictionaryName(){
		return "WheelOfFortune";
	}

	void Start(){
		RequestInitialization ();
	}

	protected override void InitInstance(){
		base.InitInstance();
		_dynTextManager = new DynamicTextHelper();
		//wheel actions
		_spining = false;
		_hasReply = false;
		_timerUpdating = false;
		//external containers
		_innerWheel = transform.Find("InnerWheel").gameObject.AddComponent<SingleWheel>();
		_outerWheel = transform.Find("OuterWheel").gameObject.AddComponent<SingleWheel>();
		_innerWheel.InitWheel(innerSectorPrefab, new Vector2(0.30f, 0.30f), new Vector2(0.92f, 0.00f), 12, -10.0f, 3.0f);
		_outerWheel.InitWheel(outerSectorPrefab, new Vector2(0.7f, 0.7f), new Vector2(1.82f, 0.00f), 12, 10.0f, 3.0f);
		// Both rings report to SingleWheelEventHandler, which waits until both have stopped.
		_innerWheel.wheelEvent += SingleWheelEventHandler;
		_outerWheel.wheelEvent += SingleWheelEventHandler;
		// Buttons and timer stuff
		_spinTimer = transform.Find("FreeSpinsTimer").gameObject;
		_spinButtonContainer = transform.Find("FreeSpinsButton").gameObject;
		_spinButtonItem = _spinButtonContainer.transform.Find("SpinWheelButton").gameObject.GetComponent<tk2dUIItem>();
		_spinButtonItem.OnClick += SpinButtonClick;
		_spinButtonTitle = _spinButtonContainer.transform.Find ("SpinWheelButton").gameObject.GetComponentInChildren<tk2dTextMesh> ();
		_spinButtonDisabledTitle = _spinButtonContainer.transform.FindChild ("SpinDisableButton/_0_title").GetComponent<tk2dTextMesh>();
		_spinsAmount = _spinButtonContainer.transform.Find("SpinsDisplay").Find("WheelSpinsAmount").gameObject.GetComponent<tk2dTextMesh>();
		_timerText = _spinTimer.transform.Find("TimerField").gameObject.GetComponent<tk2dTextMesh>();

		// Starts one above the stored count so the first spins update below always passes its
		// "changed" check and refreshes the display.
		_currentWheelSpins = MainScript.gameData.user.wheelSpins + 1;

		SetSpinButtonText(SPIN_BTN_TITLE);
		// Calls the spins handler directly to draw the initial count, then switches to the timer
		// if no spins remain.
		UserSpinsUpdateHandler(UserDataUpdateType.WHEEL_SPINS);
		TryEnableTimerIfNecessary();

		SetSortingLayer ("LobbyLayer");

		// Both subscriptions are removed again in OnDestroy.
		ServerConnector.instance.ServerReply += WheelReplyHandler;

		MainScript.gameData.user.dataUpdateEvent += UserSpinsUpdateHandler;

		// A slot unlock left pending by a previous wheel instance is shown now and cleared.
		if(MainScript.gameData.openSlotOnLobby != null){
			OpenNewSlotPopup(MainScript.gameData.openSlotOnLobby);
			MainScript.gameData.openSlotOnLobby = null;
		}
	}

	private void SetSpinButtonText(string textId){
		_dynTextManager.SetTextContent(_spinButtonTitle, textId);
		_dynTextManager.SetTextContent(_spinButtonDisabledTitle, textId);
	}

	private void OpenNewSlotPopup(SlotOpenCommand openCommand){
		PopupManager.instance.AddPopup( new Popups.Data.SlotUnlockedPopupData(openCommand) );
		// Clears both holders so the same unlock is not shown twice.
		_openSlotOnStop = null;
		MainScript.gameData.openSlotOnLobby = null;
	}

	protected override void OnDestroy(){
		Debug.Log ("Wheel destroy: " + MainScript.instance);
		if(ServerConnector.instance != null){
			ServerConnector.instance.ServerReply -= WheelReplyHandler;
			// A spin result that never reached its stop still carries its slot unlock. It is
			// parked in gameData, where the next wheel's InitInstance picks it up.
			if(_openSlotOnStop != null){
				MainScript.gameData.openSlotOnLobby = _openSlotOnStop;
			}
		}
		if(AppStarter.instance != null){
			SoundManager.Instance.stopSfx("wheelSpin");
			MainScript.gameData.user.dataUpdateEvent -= UserSpinsUpdateHandler;
		}
		if(_innerWheel != null){
			_innerWheel.wheelEvent -= SingleWheelEventHandler;
			_outerWheel.wheelEvent -= SingleWheelEventHandler;
			_spinButtonItem.OnClick -= SpinButtonClick;
		}
		if(_dynTextManager != null){
			_dynTextManager.DestroyHelper();
		}
		StopAllCoroutines ();
		base.OnDestroy ();
	}

	private void SingleWheelEventHandler(WheelActionType type){
		// Each ring's STOPPED event checks both rings, so WheelStopped runs on whichever ring
		// reports STOPPED last.
		if(type == WheelActionType.STOPPED
		   && _innerWheel.currentAction == WheelActionType.STOPPED
		   && _outerWheel.currentAction == WheelActionType.STOPPED){
			WheelStopped();
		}
	}	

	public void ReadWheelData(Hashtable wheelData){
		// send first - inner, then external
		// [small] - [icons] send to inner
		// [big] - [icons] send to outer
		_innerWheel.RefillSectors((wheelData["small"] as Hashtable)["icons"] as ArrayList, true);
		_outerWheel.RefillSectors((wheelData["big"] as Hashtable)["icons"] as ArrayList, false);
	}

	public void ProcessWheelResponse(WheelSpinResponse wheelResponse){
		// innerData - inner parameters
		// outerData - outer parameters
		_hasReply = true;
		_openSlotOnStop = wheelResponse.slotOpenCommand;
		_innerWheel.ProcessResponseData(wheelResponse.innerData, true);
		_outerWheel.ProcessResponseData(wheelResponse.outerData, false);
		// Analytics stuff
		string rewardType = "n/a";
		int rewardAdmount = 0;
		// Reward rules: coins when both rings land on coins, with the amount being their product
		// (inner 5 and outer 100 give 500); free spins when inner is coins and outer is free
		// spins, with the amount taken from the inner ring; one slot for key with lock; otherwise
		// n/a with 0.
		if(_innerWheel.WinSector.type == WheelElementType.COIN){
			if(_outerWheel.WinSector.type == WheelElementType.COIN){
				rewardType = "coins";
				rewardAdmount = _innerWheel.WinSector.amount*_outerWheel.WinSector.amount;
			} else if(_outerWheel.WinSector.type == WheelElementType.FREE_SPINS){
				rewardType = "freespins";
				rewardAdmount = _innerWheel.WinSector.amount;
			}
		} else if(_innerWheel.WinSector.type == WheelElementType.KEY && _outerWheel.WinSector.type == WheelElementType.LOCK){
			rewardType = "slot";
			rewardAdmount = 1;
		}
		TrackersModel.Instance.DoSimpleTrack("wheel:spin:response", new Hashtable(){{"rewardType", rewardType}, {"rewardAmount", rewardAdmount}}, "lobby");
		// Spin Wheel call - should be here cause of inner and outer stops
		SpinWheels();
	}

	private void UserSpinsUpdateHandler(UserDataUpdateType type){
		// Any change of the stored count is shown, a click's local decrement as well as the spins
		// a lobby refresh brings back after the countdown.
		if(type == UserDataUpdateType.WHEEL_SPINS
		   && MainScript.gameData.user.wheelSpins != _currentWheelSpins){
			UpdateFreeSpins(MainScript.gameData.user.wheelSpins);
			_currentWheelSpins = MainScript.gameData.user.wheelSpins;
		}
	}

	public void UpdateFreeSpins(int spinsAmount){
		if(_spinButtonContainer == null){
			Debug.Log("Null spin container!");
			return;
		}
		// A positive count shows the button and the count and stops the countdown. Zero or less
		// only blanks the count and hides the hints; switching to the timer is left to
		// TryEnableTimerIfNecessary.
		if(spinsAmount > 0){
			_spinButtonContainer.SetActive(true);
			_spinsAmount.text = string.Empty+spinsAmount;
			_spinTimer.SetActive(false);
			StopUpdateTimerText();
			_spinButtonContainer.transform.Find("SpinsDisplay").Find("WheelSpinsTitle").gameObject.SetActive(true);
			transform.FindChild("SwipeHint").gameObject.SetActive (true);
		} else {
			_spinsAmount.text = string.Empty;
			_spinButtonContainer.transform.Find("SpinsDisplay").Find("WheelSpinsTitle").gameObject.SetActive(false);
			transform.FindChild("SwipeHint").gameObject.SetActive (false);
		}
	}

	// Wheel timer calls
	private void StartUpdateTimerText(){
		if(!_timerUpdating){
			_timerUpdating = true;
			// Started by name so that StopUpdateTimerText can stop it with StopCoroutine by name,
			// which only affects coroutines started this way.
			StartCoroutine("IntervalUpdateTimer", 1.0f);
		}
	}

	private bool UpdateTimerText(){
		// Seconds until the next free spins, computed as the stored ready time minus the current
		// time; returning true means the countdown has ended.
		int remainingSeconds = MainScript.gameData.user.wheelReadyTime - MainScript.GetCurrentSeconds();
		if(remainingSeconds > 0){
			_timerText.text = StringUtils.GetStandardTimerValue(remainingSeconds);
			return false;
		} else {
			_timerText.text = "00:00:00";
			return true;
		}
	}

	private IEnumerator IntervalUpdateTimer(float intervalDelay){
		while(true){
			// Waits before each update, so with the 1 second interval the first tick comes a
			// second after start; TryEnableTimerIfNecessary draws the immediate value.
			if(intervalDelay > 0.0f){
				yield return new WaitForSeconds(intervalDelay);
			}
			if(UpdateTimerText()){
				// At zero, one lobby refresh is requested and the loop ends. _timerUpdating stays
				// true until a positive spin count reaches StopUpdateTimerText.
				ServerConnector.instance.SendRequest(new LobbyRerfreshRequest());
				break;
			}
		}
	}

	private void StopUpdateTimerText(){
		if(_timerUpdating){
			_timerUpdating = false;
			StopCoroutine("IntervalUpdateTimer");
		}
	}

	// Wheel calls
	private void SpinButtonClick(){
		// The button is hidden on every click. For a new spin it reappears, titled Stop, once the
		// reply starts the wheels.
		UpdateSpinButtonStatus(false);
		// With a reply in hand, a click force-stops both rings and starts the countdown if that
		// was the last spin.
		if(_spining && _hasReply){
			Debug.Log("Stop Wheels call");
			StopWheels();
			TryEnableTimerIfNecessary();
			_stopClicked = true;
			SoundManager.Instance.playSfx("wheel_quick_stop");
		} else if(MainScript.gameData.user.wheelSpins > 0) {
			Debug.Log("Spin Wheel call");
			_spining = true;
			_hasReply = false;
			_stopClicked = false;
			// The count is decremented locally before the request, so the display drops at once.
			MainScript.gameData.user.wheelSpins -= 1;
			UpdateFreeSpins(MainScript.gameData.user.wheelSpins);
			ServerConnector.instance.RequestWheelSpin();
		}
	}

	// hide button while spinning
	private void UpdateSpinButtonStatus(bool activate){
		if(activate){
			_spinButtonItem.gameObject.SetActive (true);
		} else {
			_spinButtonItem.gameObject.SetActive (false);
		}
	}

	private bool TryEnableTimerIfNecessary(){
		// Acts only when no countdown is running and zero spins remain. The return value tells
		// callers whether the timer took the button's place.
		if(!_timerUpdating && MainScript.gameData.user.wheelSpins == 0){
			_spinButtonContainer.SetActive(false);
			_spinTimer.SetActive(true);
			UpdateTimerText();
			StartUpdateTimerText();
			return true;
		}
		return false;
	}

	private void WheelReplyHandler(ServerResponse responseInstance){
		if(responseInstance is WheelSpinResponse){
			ProcessWheelResponse(responseInstance as WheelSpinResponse);
		} else if(responseInstance is LobbyRefreshResponse){
			LobbyRefreshResponse response = responseInstance as LobbyRefreshResponse;
			// The refreshed count is stored and announced, so UserSpinsUpdateHandler redraws it
			// and stops the countdown when it is positive.
			MainScript.gameData.user.UpdateWheelSpins(response.newWheelSpins);
			MainScript.gameData.user.DispatchUpdateData(UserDataUpdateType.WHEEL_SPINS);
			// The last spin's stop left the button hidden; a spin waiting for its reply keeps it hidden.
			if(!_spining)
				UpdateSpinButtonStatus(true);
		}
	}

	private IEnumerator DelayedStopWheel(float delaySeconds){
		if(delaySeconds > 0.0f){
			yield return new WaitForSeconds(delaySeconds);
		}
		StopWheels(false);
	}

	private void StopWheels(bool forcedStop = true){
		// Cancels the pending 5 second auto-stop so it cannot stop the wheels a second time.
		// forcedStop is true for a click and false for the timer.
		StopCoroutine ("DelayedStopWheel");
		_innerWheel.StopWheel (forcedStop);
		_outerWheel.StopWheel (forcedStop);
	}	

	private void WheelStopped(){
		// Synced before the redraw, so the WHEEL_SPINS dispatch at the end finds no change and
		// does not redraw again.
		_currentWheelSpins = MainScript.gameData.user.wheelSpins;
		UpdateFreeSpins(MainScript.gameData.user.wheelSpins);
		Debug.Log ("Wheel Stopped Got");
		SoundManager.Instance.stopSfx("wheelSpin");
		MainScript.gameData.user.DispatchUpdateData(UserDataUpdateType.COINS); // update coins on wheel stop
		_spining = false;
		SetSpinButtonText(SPIN_BTN_TITLE);
		// The spin button comes back only when the timer is not shown in its place.
		if(!TryEnableTimerIfNecessary()){
			UpdateSpinButtonStatus(true);
		}
		dispatchEvent (WheelActionType.STOPPED);
		SoundManager.Instance.playSfx ("wheelStopSpin");
		// Analytics stuff
		string rewardType = "n/a";
		int rewardAdmount = 0;
		if(_innerWheel.WinSector.type == WheelElementType.COIN){
			if(_outerWheel.WinSector.type == WheelElementType.COIN){
				rewardType = "coins";
				rewardAdmount = _innerWheel.WinSector.amount*_outerWheel.WinSector.amount;
				playWinCoinsSound();
				CoinsParticleController.Instance.animateCoinsToTargets(new Vector3(_outerWheel.WinSector.transform.position.x + 1.7f, _outerWheel.WinSector.transform.position.y, _outerWheel.WinSector.transform.position.z), ParticleTargetsConstant.TOP_PANEL_BALANCE_TEXT, 0.05f, CoinsParticleAnimationsType.SIMPLE_BEZIER_CURVE, 30);
			} else if(_outerWheel.WinSector.type == WheelElementType.FREE_SPINS){
				rewardType = "freespins";
				rewardAdmount = _innerWheel.WinSector.amount;
			}
		} else if(_innerWheel.WinSector.type == WheelElementType.KEY && _outerWheel.WinSector.type == WheelElementType.LOCK){
			rewardType = "slot";
			rewardAdmount = 1;
		}
		TrackersModel.Instance.DoSimpleTrack("wheel:spin:finish", new Hashtable(){{"rewardType", rewardType}, {"rewardAmount", rewardAdmount}, {"way", _stopClicked ? 1 : 0}}, "lobby");
		// if there is any status to show, then advance to it
		if(_openSlotOnStop != null){
			OpenNewSlotPopup(_openSlotOnStop);
			_openSlotOnStop = null;
		}
		MainScript.gameData.user.DispatchUpdateData(UserDataUpdateType.WHEEL_SPINS);
	}

	private void SpinWheels(){
		// Call inner wheel and outter wheel spinning
		_spining = true;
		SoundManager.Instance.playSfx ("wheelSpin");
		SoundManager.Instance.playSfx ("wheelStartSpin");
		UpdateSpinButtonStatus(true);
		SetSpinButtonText(STOP_BTN_TITLE);
		_innerWheel.SpinWheel ();
		_outerWheel.SpinWheel ();
		// Started by name so StopWheels can cancel it; after 5 seconds it stops both rings without
		// forcing.
		StartCoroutine ("DelayedStopWheel", 5.0f);
	}

	private void dispatchEvent(WheelActionType actionType){
		if (wheelEvent != null) {
			wheelEvent.Invoke (actionType);
		}
	}	

	// touch event
	void OnMouseDown(){	
		// The press point is kept in world units for the swipe test in OnMouseUp.
		Vector3 mousePosition = Camera.main.ScreenToWorldPoint (new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0.0f));
		touchPos.x = mousePosition.x;
		touchPos.y = mousePosition.y;
		Debug.Log ("Drag start");
	}

	void OnMouseUp(){		
		Vector3 mousePosition = Camera.main.ScreenToWorldPoint (new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0.0f));
		// A release more than 1 world unit below the press counts as a downward swipe and acts as
		// a click, unless a popup is open or the button is hidden. Pressing at y 2.0 and releasing
		// at 0.5 gives a drop of 1.5, which triggers it.
		if(touchPos.y > mousePosition.y
		   && Mathf.Abs(touchPos.y - mousePosition.y) > 1.0f 
		   && !PopupManager.instance.currentlyOpened
		   && _spinButtonItem.gameObject.activeSelf){
			SpinButtonClick ();
		}
	}

	void OnMouseDrag(){
	}

	private float innerRotation;
	private float outerRotation;

	private void playWinCoinsSound(){
		// choose one of 3 wheel sounds
		float rndValue = UnityEngine.Random.Range (0.0f, 1.0f);
		string winSoundId = string.Empty;
		if (rndValue < 0.33f) {
			winSoundId = "wheel_win_1";
		} else if (rndValue < 0.66f) {
			winSoundId = "wheel_win_2";
		} else {
			winSoundId = "wheel_win_3";
		}
		SoundManager.Instance.playSfx (winSoundId);
	}
}
