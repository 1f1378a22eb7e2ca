/*
 * Runs one slot machine screen, from the spin button press through the server reply, the reel
 * stop, the payout display and the popups, to the next spin, bonus game or risk game. Spin charges
 * the bet unless free spins remain, spins the reels and sends a spin request. The SpinResponse
 * goes through ServerEventHandler to ProcessCurrentReels, which stores it in _activeResponse and
 * stops the reels on the first result step. Reel idle then updates balances and the payout, and
 * lines-display idle queues level-up popups and icon highlights. SlotMachineIdle then picks the
 * next step: a bonus game, another free spin, another auto spin, or waiting. The flags _mode,
 * _activeResponse, _spinRequestInProgress and _customGameRunning are shared by these handlers and
 * decide which presses and replies are acted on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class SlotMachineScript : GameScreenScript
{
	
	/// <summary>
	/// NORMAL_SPINS and FREE_SPINS accept interactive spins in SpinInteractive; BONUS_GAME and
	/// RISK_GAME are set while a separate game replaces the reels.
	/// </summary>
	public enum SlotMachineMode {NORMAL_SPINS, FREE_SPINS, BONUS_GAME, RISK_GAME}
	/// <summary>
	/// Read-only outside the class; only the methods below change _mode.
	/// </summary>
	public SlotMachineMode mode
	{
		get {
			return _mode;
		}
	}
	
	private ReelsScript _reels;
	
	private tk2dTextMesh _payoutTextMesh;
	
	private BaseCounter _payoutTextCounter;
	
	private BaseCounterTextFieldController _payoutTextCounterController;
	
	/// <summary>
	/// Set to NORMAL_SPINS by InitScreen, NormalMode and ReleaseCustomGame, to FREE_SPINS by
	/// SlotMachineIdle, to BONUS_GAME by RequestBonusGame and to RISK_GAME by OpenRiskGame.
	/// </summary>
	private SlotMachineMode _mode;
	
	/// <summary>
	/// The spin reply now being shown. It is set in ProcessCurrentReels and cleared in
	/// SlotMachineIdle, and while it is set Spin will not send a new request.
	/// </summary>
	private SpinResponse _activeResponse;
	
	/// <summary>
	/// True from the spin request until ServerEventHandler gets the SpinResponse, so a second press
	/// cannot send an overlapping request.
	/// </summary>
	private bool _spinRequestInProgress;
	
	private BetPanel _betPanel;
	
	private tk2dUIUpDownButton _riskButton;
	
	private BaseStandaloneGame _riskGame;
	
	private BaseStandaloneGame _bonusGame;
	
	private GameObject _spinButton;
	
	private GameObject _autoSpinButton;
	
	/// <summary>
	/// Icon ids to highlight after the spin, consumed from the front by ProcessPostSpinAnimations;
	/// ProcessCurrentReels adds 100 for a bonus and 110 when free spins are first awarded.
	/// </summary>
	private List<int> _highlightIconsAfterSpin;
	
	/// <summary>
	/// When true, a press on idle reels only ends the preview and does not start a spin; set by
	/// ProcessCurrentReels and cleared by SlotMachineIdle.
	/// </summary>
	private bool _skipInsteadOfSpin;
	
	/// <summary>
	/// True while a bonus or risk game runs; Spin does nothing and SlotMachineIdle starts no auto
	/// spin until ReleaseCustomGame clears it.
	/// </summary>
	private bool _customGameRunning;
	
	/// <summary>
	/// Remaining auto spins; zero means auto spin is off.
	/// </summary>
	private int _autoSpinsLeft;
	
	/// <summary>
	/// Sum of totalPayout of every spin result processed since StartAutoSpin, reported as
	/// win_amount when auto spin stops.
	/// </summary>
	private float _autoSpinsWin;
	
	/// <summary>
	/// Running total of free spin wins shown in the payout counter; NormalMode reports it and
	/// resets it to 0.
	/// </summary>
	private float _freespinWin;
	
	/// <summary>
	/// True from FreeSpinsMode until NormalMode. It blocks Max Bet and the long-press auto spin,
	/// and makes SlotMachineIdle continue spinning instead of announcing free spins again.
	/// </summary>
	private bool _freespinInitiated;
	
	private bool _autoSpinsActive;
	
	/// <summary>
	/// Cleared when a spin starts; set again when the reels stop with no free spins pending, or
	/// when free spins end.
	/// </summary>
	private bool _canSetMaxBet;
	
	/// <summary>
	/// Auto spin counts down from this value, one per spin. Example: after three decrements
	/// _autoSpinsLeft is 999999997, and StopAutoSpin reports 1000000000 - 999999997 + 1 = 4 spins.
	/// </summary>
	private int MAX_AUTO_SPINS = 1000000000;
	
	/// <summary>
	/// Resets the free spin and request flags, moves the background to the "MostBottom" sorting
	/// layer and requests initialization; Max Bet is allowed from the start.
	/// </summary>
	void Start()
	{
		_freespinInitiated = false;
		_spinRequestInProgress = false;
		GOUtils.SetSortingLayer(BackgroundScript.instance.transform, "MostBottom");
		RequestInitialization();
		_canSetMaxBet = true;
	}
	
	/// <summary>
	/// Resets auto spin, the highlight queue and the custom-game flag. It sets up the screen right
	/// away only when MainScript.instance exists, otherwise InitScreen is left to a later call.
	/// </summary>
	protected override void InitInstance()
	{
		base.InitInstance();

		_autoSpinsLeft = 0;
		_highlightIconsAfterSpin = new List<int>();
		_skipInsteadOfSpin = false;
		_customGameRunning = false;

		AppStarter.instance.CheckRunningVersion("slot");
		
		if(MainScript.instance != null)
		{
			InitScreen(MainScript.instance);
		}
	}
	
	/// <summary>
	/// Wires the UI, reels, server and popup events to this screen, loads the slot graphics and
	/// lays out the control panel. Every tk2dUIUpDownButton found sends its clicks to
	/// SlotMachineButtonClick, which acts on the button's GameObject name.
	/// </summary>
	public override void InitScreen(MainScript mainScriptInstance)
	{
		base.InitScreen(mainScriptInstance);

		TopPanelScript.instance.GameModeEnable();

		_reels = base.GetComponentInChildren<ReelsScript>();
		
		_activeResponse = null;

		tk2dUIUpDownButton[] buttons = gameObject.GetComponentsInChildren<tk2dUIUpDownButton>();
		for(int i = 0; i < buttons.Length; i ++)
		{
			buttons[i].uiItem.OnClickUIItem += SlotMachineButtonClick;
			// The risk button stays hidden until DisplayCurrentPayout shows it for a win that
			// offers a risk game.
			if(buttons[i].name == "RiskButton")
			{
				_riskButton = buttons[i];
				_riskButton.gameObject.SetActive(false);
			}
			else if(buttons[i].name == "SpinButton")
			{
				_spinButton = buttons[i].gameObject;
				// The spin button also reacts on press-down, which starts the long-press timer for
				// auto spin.
				buttons[i].uiItem.OnDown += PlayButtonDownHandler;
			}
		}
		// The auto spin button is found by path; it is shown only while auto spin runs, and
		// clicking it stops auto spin.
		_autoSpinButton = transform.Find("SlotMachineComposedUI/SlotControlPanel/AutoSpinButton").gameObject;
		_autoSpinButton.GetComponent<tk2dUIItem>().OnClickUIItem += SlotMachineButtonClick;
		
		tk2dTextMesh[] textContainers = gameObject.GetComponentsInChildren<tk2dTextMesh>();
		for(int i = 0; i < textContainers.Length; i ++)
		{
			// For the WinText mesh, a BaseCounter and a counter controller are added to this
			// GameObject; the controller writes the counter's value into the mesh, and all payout
			// display goes through them.
			if(textContainers[i].gameObject.name == "WinText")
			{
				_payoutTextMesh = textContainers[i];
				_payoutTextCounter = gameObject.AddComponent<BaseCounter>();
				_payoutTextMesh.text = string.Empty;
				_payoutTextCounterController = gameObject.AddComponent<BaseCounterTextFieldController>();
				_payoutTextCounterController.Init(_payoutTextCounter, _payoutTextMesh);
			}
		}

		_autoSpinButton.SetActive(false);

		// These two events drive the post-spin chain: reels reaching IDLE update the balance and
		// the payout, and the lines display reaching IDLE moves on to popups and highlights.
		_reels.LastReelChangeEvent += AllReelsInOneStateHandler;
		_reels.linesContainer.DisplayStateChange += LinesContainerStateChangedHandler;
		_mode = SlotMachineMode.NORMAL_SPINS;
		
		Transform composedUI = transform.FindChild("SlotMachineComposedUI");
		AdvancedMonoBehaviour amb = composedUI.gameObject.AddComponent<AdvancedMonoBehaviour>();
		amb.InitContainer(false);

		// Both subscriptions are removed again in OnDestroy.
		ServerConnector.instance.ServerReply += ServerEventHandler;
		PopupManager.instance.PopupStatusEvent += PopupStatusEventHandler;

		// PlaySlot needs _reels from above and ends with SlotMachineIdle, so a pending bonus or
		// free spin state is picked up when the screen opens.
		PlaySlot();
		
		_betPanel = transform.FindChild("SlotMachineComposedUI/SlotControlPanel").GetComponent<BetPanel>();

		RealignElementsToScreen();
	}

	/// <summary>
	/// First applies the first "miniGameLevel" command found in any reply, then dispatches the
	/// reply by its type: spin, risk game or bonus game.
	/// </summary>
	private void ServerEventHandler(ServerResponse responseInstance)
	{
		if(responseInstance.Commands != null)
		{
			foreach(BaseCommand command in responseInstance.Commands)
			{
				if(command.type == "miniGameLevel")
				{
					MiniGameLevelUpCommand cmdMinigame = command as MiniGameLevelUpCommand;
					MainScript.minigames.SetNewMiniGameData(cmdMinigame.miniGameObj, cmdMinigame.balanceObj);
					// Only the first miniGameLevel command of a reply is applied.
					break;
				}
			}
		}

		if(responseInstance is SpinResponse)
		{
			// The reply becomes _activeResponse before the request flag is cleared, so Spin stays
			// blocked until SlotMachineIdle runs.
			ProcessCurrentReels(responseInstance as SpinResponse);
			_spinRequestInProgress = false;
		}
		else if(responseInstance is RiskGameResponse)
		{
			// Risk replies that arrive after the risk game is released are dropped. An init reply
			// restarts the game with its data; any other reply is passed on to the game.
			if(_riskGame != null)
			{
				RiskGameResponse riskGameResponse = responseInstance as RiskGameResponse;
				if(riskGameResponse.initResponse)
				{
					_riskGame.ResetGame(riskGameResponse.replyData);
				}
				else
				{
					_riskGame.ServerReply(riskGameResponse.replyData);
				}
			}
		}
		else if(responseInstance is BonusGameResponse)
		{
			// This answers the BonusGameRequest sent by RequestBonusGame.
			RunBonusGame(responseInstance as BonusGameResponse);
		}
	}

	
	/// <summary>
	/// Only the IDLE state matters; it comes after the last reel stops. Bet buttons come back only
	/// if free spins are neither running nor just awarded, so the bet cannot change during a free
	/// spin series.
	/// </summary>
	private void AllReelsInOneStateHandler(ReelState state)
	{
		if(state == ReelState.IDLE)
		{
			ProcessPostSpinActions();
			DisplayCurrentPayout();
			if(!_freespinInitiated && MainScript.gameData.slotData.freeSpins == 0)
			{
				_betPanel.SetBetButtonsEnabled(true);
				_canSetMaxBet = true;
			}
			
			// Refreshes the mini game progress shown for coin and icon goals after each spin.
			MainScript.minigames.currentMiniGame.UpdateMinigameDisplayByType("getCoins");
			MainScript.minigames.currentMiniGame.UpdateMinigameDisplayByType("getIcons");
		}
	}
	
	/// <summary>
	/// Runs once the winning paylines have been shown.
	/// </summary>
	private void LinesContainerStateChangedHandler(LinesDisplayState state)
	{
		if(state == LinesDisplayState.IDLE)
		{
			ProcessPostDisplayActions();
		}
	}
	
	/// <summary>
	/// Called on reel stop, so the balance and slot data are dispatched only after the reels show
	/// the result.
	/// </summary>
	private void ProcessPostSpinActions()
	{
		//update of user balance
		MainScript.gameData.slotData.fullUpdateDispatch();
		MainScript.gameData.user.fullUpdateDispatch();
	}
	
	/// <summary>
	/// With no stored reply there is nothing to present, so the machine goes straight to idle.
	/// Otherwise it queues level-up popups and then plays the icon highlights.
	/// </summary>
	private void ProcessPostDisplayActions()
	{
		if(_activeResponse == null)
		{
			SlotMachineIdle();
			return;
		}
		
		
		//check for popups
		bool blockerCommands = _activeResponse.blockerCommands.Count > 0;

		{
			// Folds every SlotLevelUpCommand into the last one so only one popup shows the totals.
			// Example: awards 100 and 250 with 1 and 2 wheel spins give the last command 350 and
			// 3, shown with that command's newLevelId.
			SlotLevelUpCommand cmd = null;
			long sumAward = 0;
			int sumSpins = 0;
			foreach(BaseCommand command in _activeResponse.blockerCommands) {
				if(command is SlotLevelUpCommand) {
					cmd = command as SlotLevelUpCommand;
					sumAward += cmd.award;
					sumSpins += cmd.wheelSpins;
				}
			}
			if(cmd != null) {
				cmd.award = sumAward;
				cmd.wheelSpins = sumSpins;
				Popups.Data.SlotLevelUpPopupData popupData = new Popups.Data.SlotLevelUpPopupData(cmd.newLevelId);
				popupData.command = cmd;
				PopupManager.instance.AddPopup(popupData);
			}
		}

		{
			// The same folding for user level-ups, giving one UserLevelUpPopup.
			UserLevelUpCommand cmd = null;
			long sumAward = 0;
			int sumSpins = 0;
			foreach(BaseCommand command in _activeResponse.blockerCommands) {
				if(command is UserLevelUpCommand) {
					cmd = command as UserLevelUpCommand;
					sumAward += cmd.award;
					sumSpins += cmd.wheelSpins;
				}
			}
			if(cmd != null) {
				cmd.award = sumAward;
				cmd.wheelSpins = sumSpins;
				Popups.Data.UserLevelUpPopupData popupData = new Popups.Data.UserLevelUpPopupData(cmd.newLevelId);
				popupData.command = cmd;
				PopupManager.instance.AddPopup(popupData);
			}
		}

		// Any blocker command, level-up or not, holds the highlights until PopupManager reports
		// that no popups remain.
		if(blockerCommands)
		{
			PopupManager.instance.NoMorePopupsEvent += NoMorePopupsEventHandler;
		}
		else
		{
			ProcessPostSpinAnimations();
		}
	}
	
	/// <summary>
	/// Unsubscribes itself first, so it runs once for each spin that waited on popups.
	/// </summary>
	private void NoMorePopupsEventHandler()
	{
		PopupManager.instance.NoMorePopupsEvent -= NoMorePopupsEventHandler;
		ProcessPostSpinAnimations();
	}
	
	/// <summary>
	/// Opening a level-up popup applies the level change; closing it dispatches a full update so
	/// the displays refresh. Closing the FreeSpinsPopup shows the free spin plate and starts the
	/// first free spin.
	/// </summary>
	private void PopupStatusEventHandler(Popups.Data.PopupData popupData, bool opened)
	{
		switch(popupData.type)
		{
		case "UserLevelUpPopup":
		{
			if(opened) {
				MainScript.gameData.user.SwitchToNextLevel((popupData as Popups.Data.UserLevelUpPopupData).command);
			}
			else {
				MainScript.gameData.user.fullUpdateDispatch();
			}
		}
		break;
		case "SlotLevelUpPopup":
		{
			if(opened) {
				MainScript.gameData.slotData.levelData.SwitchToNextLevel((popupData as Popups.Data.SlotLevelUpPopupData).command);
			}
			else {
				MainScript.gameData.slotData.fullUpdateDispatch();
			}

		}
			break;
		case "FreeSpinsPopup":
		{
			if(!opened)
			{
				TopPanelScript.instance.FreeSpinsPlate.Show();
				SpinOutside();
			}
		}
		break;
		}
	}
	
	/// <summary>
	/// Chains through its own callback: each call plays one queued highlight and hands itself to
	/// HighlightAllIcons as the completion callback. Example: a queue of [100, 110] plays the bonus
	/// highlight, then the free spin highlight, then calls SlotMachineIdle.
	/// </summary>
	private void ProcessPostSpinAnimations()
	{
		Debug.Log("Highlight icons: " + _highlightIconsAfterSpin.Count);
		if(_highlightIconsAfterSpin.Count > 0)
		{
			SoundManager.Instance.playSfx("bonus_icon");
			int winningID = _highlightIconsAfterSpin[0];
			_highlightIconsAfterSpin.RemoveAt(0);
			_reels.linesContainer.HighlightAllIcons(winningID, ProcessPostSpinAnimations);
		}
		else
		{
			SlotMachineIdle();
		}
	}
	
	/// <summary>
	/// Clicks are ignored while any popup is open.
	/// </summary>
	private void SlotMachineButtonClick(tk2dUIItem uiItem)
	{	
		if(PopupManager.instance.currentlyOpened)
		{
			return;
		}

		SoundManager.Instance.playSfx("click");

		switch(uiItem.gameObject.name)
		{
		case "MaxBetButton":
		{
			// The bet goes to maximum only when bets may change and free spins have not started,
			// but the spin is tried in every case.
			if(_canSetMaxBet && !_freespinInitiated) _betPanel.SetMaxBet();
			SpinInteractive();
		}
		break;
		case "SpinButton":
		{
			// A normal click cancels the long-press timer started on press-down, so a short press
			// spins once without starting auto spin.
			StopCoroutine("AutoSpinDelayEnable");
			
			SpinInteractive();
		}
		break;
		case "AutoSpinButton":
		{

			StopAutoSpin(true);

		}
		break;
		case "RiskButton":
		{
			// The risk game opens first; auto spin then stops and is tracked as not stopped by the
			// user.
			OpenRiskGame();
			StopAutoSpin(false);
		}
		break;
		case "PaymentsButton":
		{
			PopupManager.instance.AddPopup(new Popups.Data.PaytablePopupData());
		}
		break;
		}
	}
	
	/// <summary>
	/// Holding the spin button for one second starts auto spin unless the click arrives first and
	/// stops the coroutine.
	/// </summary>
	private void PlayButtonDownHandler()
	{
		StartCoroutine("AutoSpinDelayEnable", 1.0f);
	}
	
	/// <summary>
	/// After the delay, auto spin starts only outside free spins and when there is no big win.
	/// </summary>
	private IEnumerator AutoSpinDelayEnable(float secondsDelay)
	{
		if(secondsDelay > 0f) yield return new WaitForSeconds(secondsDelay);
		if(!_freespinInitiated && !MainScript.gameData.slotData.HasBigWin)
		{
			StartAutoSpin();
			SpinOutside();
		}
	}
	
	/// <summary>
	/// Swaps the spin button for the auto spin button and starts the countdown from MAX_AUTO_SPINS
	/// with the win total at zero.
	/// </summary>
	private void StartAutoSpin()
	{
		_autoSpinsActive = true;
		_autoSpinsLeft = MAX_AUTO_SPINS;
		_autoSpinsWin = 0;
		
		_autoSpinButton.SetActive(true);
		_spinButton.SetActive(false);
		
		SoundManager.Instance.playSfx("click");

		UpdateAutoSpins();

		TrackersModel.Instance.DoTrack( new TrackParamsVO( "slot:auto_spin:on", "slot", null));
	}
	
	/// <summary>
	/// Tracks the stop only if auto spin was running, with way 1 when the user stopped it. It then
	/// resets the countdown, swaps the buttons back and forces the spin button to its up state.
	/// </summary>
	private void StopAutoSpin(bool byUser = false)
	{
		if(_autoSpinsActive)
		{
			Hashtable parameters = new Hashtable();
				parameters.Add("spins_amount", MAX_AUTO_SPINS - _autoSpinsLeft+ 1);
				parameters.Add("way", byUser?1:0);
				parameters.Add("win_amount", _autoSpinsWin);
			TrackersModel.Instance.DoSimpleTrack("slot:auto_spin:off", parameters, "slot");
		}

		_autoSpinsActive = false;
		_autoSpinsLeft = 0;
		
		_autoSpinButton.SetActive(false);
		
		_spinButton.SetActive(true);
		tk2dUIUpDownButton button = _spinButton.GetComponent<tk2dUIUpDownButton>();
		button.upStateGO.SetActive(true);
		button.downStateGO.SetActive(false);
	}
	
	private void UpdateAutoSpins()
	{
	}
	
	/// <summary>
	/// Does nothing while a custom game runs. On idle reels it either only ends the preview (skip
	/// mode) or starts a new paid or free spin. On moving reels a press stops them quickly.
	/// </summary>
	private void Spin()
	{
		if(!_customGameRunning)
		{
			if(_reels.state == ReelState.IDLE)
			{
				if(_skipInsteadOfSpin) _reels.ImmediateStopPreview();
				else
				{
					// PrevBet is recorded before the reply and money checks, so it changes even
					// when the spin is then refused.
					MainScript.gameData.slotData.Bets.PrevBet = MainScript.gameData.slotData.Bets.CurrentBet;
					_riskButton.gameObject.SetActive(false);
					_reels.ImmediateStopPreview();
					// The check comes after the risk button is hidden and the preview is stopped,
					// so a blocked press still does both.
					if(_activeResponse != null || _spinRequestInProgress) return;
					int bet = MainScript.gameData.slotData.Bets.TotalBet;
					
					// Free spins need no money and are not charged; paid spins take TotalBet from
					// the user before the request is sent.
					if(MainScript.gameData.slotData.freeSpins > 0 || MainScript.gameData.user.EnoughMoney(bet))
					{
						if(MainScript.gameData.slotData.freeSpins == 0) MainScript.gameData.user.DecreaseCoinsOn(bet);
						_reels.SpinReels();
						StopAllSpinSounds();
						SoundsConstant.StopAllPaylinesSounds();
						_betPanel.SetBetButtonsEnabled(false);
						HoverPanelManager.DeactivatePanel();
						_canSetMaxBet = false;
						if(MainScript.gameData.slotData.freeSpins > 0) playFreeSpinsSounds();
						else {
							playSpinSound();
							// On paid spins the win counter goes back to 0; during free spins it
							// keeps the running total.
							_payoutTextCounterController.SetValue(0d, false);
							_payoutTextCounter.StopWork(true);
						}
						// Set before the request is sent and cleared in ServerEventHandler when
						// the SpinResponse arrives.
						_spinRequestInProgress = true;

						pMainScript.RequestSpin();

						// TrackParamsVO:
						Hashtable parameters = new Hashtable();
						parameters.Add("is_freespin", MainScript.gameData.slotData.freeSpins > 0);
						parameters.Add("is_auto_spin", _autoSpinsActive);						
						// Tracked bet is CurrentBet times DEFAULT_LINES_AMOUNT on paid spins and 0
						// on free spins.
						parameters.Add("bet", MainScript.gameData.slotData.freeSpins > 0 ? 0 : (MainScript.gameData.slotData.Bets.CurrentBet * MainScript.DEFAULT_LINES_AMOUNT));
						parameters.Add("max_bet", MainScript.gameData.slotData.Bets.CurrentBet == MainScript.gameData.slotData.Bets.GetMaxBet());

						TrackersModel.Instance.DoTrack( new TrackParamsVO("slot:spin:start", "slot", parameters));
					}
					else 
					{
						// ShowNoMoneyPopup also stops auto spin, so the countdown does not keep
						// trying with no money.
						ShowNoMoneyPopup();
						return;
					}
				}
			}
			else
			{
				_reels.QuicklyStopSpin();
			}
		}
	}

	void ShowNoMoneyPopup()
	{
		StopAutoSpin();
		PopupManager.instance.AddPopup(new Popups.Data.NoMoneyPopupData());
	}
	
	/// <summary>
	/// Public entry used by popups, auto spin and free spins to spin without the mode check in
	/// SpinInteractive.
	/// </summary>
	public void SpinOutside()
	{
		UnityEngine.Debug.Log ("spin outside");
		Spin();
	}
	
	/// <summary>
	/// Presses from the buttons start spins only in the normal and free spin modes.
	/// </summary>
	private void SpinInteractive()
	{
		if(_mode == SlotMachineMode.NORMAL_SPINS || _mode == SlotMachineMode.FREE_SPINS) Spin();
	}
	
	/// <summary>
	/// Tracks the finished spin, stores the reply and builds the highlight queue. The next press
	/// only skips the reel preview while highlights, blocker commands or free spins remain. It then
	/// stops the reels on the first result step.
	/// </summary>
	public void ProcessCurrentReels(SpinResponse response)
	{
		
		Hashtable parameters = new Hashtable();
		parameters.Add("is_freespin", MainScript.gameData.slotData.freeSpins > 0);
		parameters.Add("is_auto_spin", _autoSpinsActive);
		parameters.Add("win_lines_count", MainScript.gameData.slotData.Result.linesCount);
		parameters.Add("win_amount", MainScript.gameData.slotData.Result.totalPayout);
		parameters.Add("bonus_game_icon_count", MainScript.gameData.slotData.Result.resultsPool.busyInstances[0].reels.bonusIconsCount);
		parameters.Add("freespin_game_icon_count", MainScript.gameData.slotData.Result.resultsPool.busyInstances[0].reels.freespinsIconsCount);
		parameters.Add("wild_icon_count", MainScript.gameData.slotData.Result.resultsPool.busyInstances[0].reels.wildIconsCount);
		parameters.Add("max_bet", MainScript.gameData.slotData.Bets.CurrentBet == MainScript.gameData.slotData.Bets.GetMaxBet());

		TrackersModel.Instance.DoTrack(new TrackParamsVO("slot:spin:complete", "slot", parameters));

		// Added on every processed spin, but it is reset only by StartAutoSpin.
		_autoSpinsWin += MainScript.gameData.slotData.Result.totalPayout;
		
		if(_activeResponse != null)  {
			UnityEngine.Debug.Log("\n\n\nPOSSIBLY FUCK!!!!\n\n\n\nCurrent response -> " + _activeResponse.blockerCommands);
		}
		else UnityEngine.Debug.Log("Current response: NULL");

		_activeResponse = response;
		_highlightIconsAfterSpin.Clear();
		if(MainScript.gameData.slotData.hasBonus) _highlightIconsAfterSpin.Add(100);
		if(MainScript.gameData.slotData.freeSpins > 0 && !_freespinInitiated) _highlightIconsAfterSpin.Add(110);
		_skipInsteadOfSpin = (_highlightIconsAfterSpin.Count > 0) || _activeResponse.blockerCommands.Count > 0 || MainScript.gameData.slotData.freeSpins > 0;
		
		// Lines are shown in quick mode during free spins and auto spins.
		_reels.linesContainer.quickDisplayMode = _mode == SlotMachineMode.FREE_SPINS || _autoSpinsLeft > 0;
		ObjectPool<ResultStep> reelResults = MainScript.gameData.slotData.Result.resultsPool;
		// The reels are stopped here only when the result pool holds a step; otherwise they keep
		// spinning.
		if(reelResults.BusySize > 0)
		{
			_reels.StopReels(reelResults.busyInstances[0]);
		}
	}
	
	/// <summary>
	/// A zero payout leaves the counter unchanged. A paid spin counts from 0 up to the payout and
	/// shows the risk button if the win offers one. A free spin counts from the old total to the
	/// new one. Example: _freespinWin 300 and a payout of 50 count from 300 to 350.
	/// </summary>
	private void DisplayCurrentPayout()
	{
		
		if(MainScript.gameData.slotData.Result.totalPayout > 0)
		{
			_payoutTextCounter.StopWork(true);
			if(_mode != SlotMachineMode.FREE_SPINS) 
			{
				_payoutTextCounter.CurrentValue = 0d;
				_payoutTextCounterController.SetValue(MainScript.gameData.slotData.Result.totalPayout, true);
				_riskButton.gameObject.SetActive(MainScript.gameData.slotData.hasRisk);
			}
			else 
			{
				_payoutTextCounter.CurrentValue = _freespinWin;
				_freespinWin += MainScript.gameData.slotData.Result.totalPayout;
				_payoutTextCounterController.SetValue(_freespinWin, true);
			}
		}
	}
	
	/// <summary>
	/// Replaces any child named "SlotGraphicPrefab" with a fresh clone of the current slot's
	/// graphics, placed 0.2 units higher. It then loads reel resources, links missions to mini
	/// games and goes idle.
	/// </summary>
	public void PlaySlot()
	{
		if(GlobalResScript.instance.currentSlotRes.SlotGraphicPrefab != null)
		{
			Transform currentSlotGraphics = transform.Find("SlotGraphicPrefab");
			if(currentSlotGraphics)
			{
				Destroy(currentSlotGraphics.gameObject);
			}
			GameObject slotGraphics = GOUtils.CloneGameObject(GlobalResScript.instance.currentSlotRes.SlotGraphicPrefab, 0f, 0f, 0f, false);
			slotGraphics.transform.parent = transform;
			GOUtils.AddObjectPosition (slotGraphics.transform, 0f, 0.2f, 0f);
		}
		_reels.InitSlotResources();
		MissionsPanel missionsPanel = GetComponentInChildren<MissionsPanel>();
		missionsPanel.LinkMinigames();
		SlotMachineIdle();
	}
	
	/// <summary>
	/// Decides what follows a finished spin or game, in this order: bonus game, free spins, auto
	/// spin. Clearing the skip flag and the reply first lets the spin it may start go through
	/// Spin's checks.
	/// </summary>
	public void SlotMachineIdle()
	{
		MainScript.minigames.LevelUpMiniGames();
		_skipInsteadOfSpin = false;
		_activeResponse = null;
		
		UnityEngine.Debug.Log("Slot ------- Machine -------- Idle");
		if(MainScript.gameData.slotData.hasBonus)
		{
			UnityEngine.Debug.Log("Bonus game open");
			RequestBonusGame();
		}
		else
		{
			UnityEngine.Debug.Log("IDLE freespins: " + MainScript.gameData.slotData.freeSpins + "/ mode = " + _mode);
			if(MainScript.gameData.slotData.freeSpins > 0)
			{
				_mode = SlotMachineMode.FREE_SPINS;
				// The first time, FreeSpinsMode shows the popup, and closing it starts the first
				// spin through PopupStatusEventHandler; after that each idle updates the count and
				// spins at once.
				if(!_freespinInitiated)
				{ 
					FreeSpinsMode(MainScript.gameData.slotData.freeSpins);
				}
				else 
				{  
					UpdateFreeSpins(MainScript.gameData.slotData.freeSpins);
					SpinOutside();
				}
			}
			else
			{
				// Free spins ran out, so the machine leaves free spin mode; NormalMode may add the
				// end-of-series popup.
				if(_freespinInitiated)
				{
					UnityEngine.Debug.Log("disabling free spins");
					NormalMode(); 
				}
				if(!_customGameRunning)
				{
					if(_autoSpinsLeft > 0)
					{
						// An open popup ends auto spin instead of spinning under it.
						if(PopupManager.instance.currentlyOpened)
						{
							StopAutoSpin();
						}
						else
						{
							// The countdown drops before the spin, so when it reaches 0 the last
							// spin is already under way as auto spin is turned off.
							_autoSpinsLeft --;
							UpdateAutoSpins();
							SpinOutside();
							
							if(_autoSpinsLeft == 0)
							{
								SoundManager.Instance.playSfx("click");
								StopAutoSpin(false);
							}
						}
					}
					else if(!MainScript.gameData.slotData.hasRisk)
					{
						// The version check runs only when the machine is truly idle: no auto spin
						// and no risk offer pending.
						AppStarter.instance.CheckRunningVersion("slot");
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Unsubscribes itself first because it is also used as a one-time NoMorePopupsEvent handler.
	/// If free spins just ended, NormalMode may open the end popup, and the request waits until
	/// every popup has closed.
	/// </summary>
	private void RequestBonusGame()
	{
		PopupManager.instance.NoMorePopupsEvent -= RequestBonusGame;
		if(_mode == SlotMachineMode.FREE_SPINS && MainScript.gameData.slotData.freeSpins == 0)
		{
			NormalMode();
			if(PopupManager.instance.currentlyOpened)
			{
				PopupManager.instance.NoMorePopupsEvent += RequestBonusGame;
				return;
			}
		}
		_mode = SlotMachineMode.BONUS_GAME;
		ServerConnector.instance.SendRequest(new BonusGameRequest());
		// Spins stay blocked from here until FinishBonusGame calls ReleaseCustomGame.
		_customGameRunning = true;
	}
	
	/// <summary>
	/// Clones the bonus prefab once and keeps it until FinishBonusGame destroys it. It then hides
	/// this screen and the top panel, starts the game with the server data and stops auto spin.
	/// </summary>
	private void RunBonusGame(object bonusGameData)
	{
		if(_bonusGame == null)
		{
			GameObject bonusGamePrefab = GlobalResScript.instance.currentSlotRes.SlotBonusGamePrefab;
			GameObject bonusGame = GOUtils.CloneGameObject(bonusGamePrefab, 0f, 0f, 0f, false);
			bonusGame.AddComponent<CustomBonusGameStandalone>();
			BonusGameSetter.SetCustomBonusGame(bonusGame);
			_bonusGame = bonusGame.GetComponent<BaseStandaloneGame>();
			_bonusGame.OutgoingEvent += FinishBonusGame;
		}
		gameObject.SetActive(false);
		TopPanelScript.instance.gameObject.SetActive(false);
		_bonusGame.gameObject.SetActive(true);
		_bonusGame.ResetGame(bonusGameData);

		SoundsConstant.StopAllPaylinesSounds();
		SoundManager.Instance.stopSfx("coins_win");

		Hashtable parameters = new Hashtable();
		// Payout is read right after ResetGame with the server data.
		parameters.Add("win_amount", (_bonusGame as CustomBonusGameStandalone).Payout);

		TrackersModel.Instance.DoTrack( new TrackParamsVO("slot:bonus_game:start", "slot", parameters));
		
		StopAutoSpin();
	}
	
	/// <summary>
	/// Sets the win counter to the bonus payout, then passes 0 with the animate flag while coins
	/// fly to the top panel balance. ReleaseCustomGame runs before SlotMachineIdle so the cleared
	/// mode and custom-game flag allow the next spin.
	/// </summary>
	private void FinishBonusGame(Hashtable data)
	{
		_bonusGame.OutgoingEvent -= FinishBonusGame;
		long bonusPayout = (_bonusGame as CustomBonusGameStandalone).Payout;

		_payoutTextCounterController.SetValue(bonusPayout, false);
		_payoutTextCounter.StopWork(true);		
		_payoutTextCounterController.SetValue(0d, true);

		CoinsParticleController.Instance.animateCoinsToTargets(_payoutTextMesh.transform.position, ParticleTargetsConstant.TOP_PANEL_BALANCE_TEXT, 0.05f, CoinsParticleAnimationsType.SIMPLE_BEZIER_CURVE, 30);

		Destroy(_bonusGame.gameObject);
		_bonusGame = null;
		gameObject.SetActive(true);
		TopPanelScript.instance.gameObject.SetActive(true);
		ReleaseCustomGame();
		SlotMachineIdle();

		Hashtable parameters = new Hashtable();
		parameters.Add("win_amount", bonusPayout);

		TrackersModel.Instance.DoSimpleTrack( "slot:bonus_game:complete", parameters, "slot");

		MainScript.minigames.currentMiniGame.UpdateMinigameDisplayByType("getBonusGame");
	}
	
	/// <summary>
	/// Returns to normal mode after a bonus or risk game and refreshes user and slot data.
	/// </summary>
	private void ReleaseCustomGame()
	{
		_mode = SlotMachineMode.NORMAL_SPINS;
		_customGameRunning = false;
		MainScript.gameData.user.fullUpdateDispatch();
		MainScript.gameData.slotData.fullUpdateDispatch();
		AppStarter.instance.CheckRunningVersion("slot");
	}
	
	/// <summary>
	/// Clears hasRisk so the button is not offered again for this win. It then loads and
	/// instantiates a new RiskGameView at the world origin, hides the slot screen and top panel,
	/// and clears the win text.
	/// </summary>
	private void OpenRiskGame()
	{
		_customGameRunning = true;
		TopPanelScript.instance.StopBalanceCounter();
		TopPanelScript.instance.gameObject.SetActive(false);
		_riskButton.gameObject.SetActive(false);
		_reels.ImmediateStopPreview();
		MainScript.gameData.slotData.hasRisk = false;
		GameObject bonusGamePrefab = Resources.Load("risk/RiskGameView") as GameObject;
		_riskGame = (Instantiate(bonusGamePrefab) as GameObject).GetComponent<BaseStandaloneGame>();
		_riskGame.ActiveStatusEvent += RiskGameActiveStatusHandler;
		_riskGame.OutgoingEvent += RiskGameRequestHandler;
		gameObject.SetActive(false);
		GOUtils.SetGlobalPosTo(_riskGame.gameObject, 0f, 0f, 0f, ModifyConstants.X | ModifyConstants.Y | ModifyConstants.Z);
		_mode = SlotMachineMode.RISK_GAME;

		_payoutTextCounter.StopWork(true);
		_payoutTextMesh.text = string.Empty;
	}
	
	/// <summary>
	/// Sends the risk game's outgoing data to the server; the reply comes back through
	/// ServerEventHandler.
	/// </summary>
	private void RiskGameRequestHandler(Hashtable requestData)
	{
		ServerConnector.instance.SendRequest(new RiskGameRequest(requestData));
	}
	
	/// <summary>
	/// Activation sends an init request with null data, whose reply resets the game. Deactivation
	/// restores the slot screen, and only when Balance and Step are both positive does it show the
	/// balance and fly coins to the top panel. It then releases the game and goes idle.
	/// </summary>
	private void RiskGameActiveStatusHandler(bool currentStatus)
	{
		if(!currentStatus) 
		{
			
			gameObject.SetActive(true);
			TopPanelScript.instance.gameObject.SetActive(true);

			if((_riskGame as RiskGameView).Balance > 0  && (_riskGame as RiskGameView).Step > 0)
			{
				_payoutTextCounterController.SetValue((_riskGame as RiskGameView).Balance, false);
				_payoutTextCounter.StopWork(true);
				_payoutTextCounterController.SetValue(0d, true);
				
				CoinsParticleController.Instance.animateCoinsToTargets(_payoutTextMesh.transform.position, ParticleTargetsConstant.TOP_PANEL_BALANCE_TEXT, 0.05f, CoinsParticleAnimationsType.SIMPLE_BEZIER_CURVE, 30);
			}
			
			ReleaseRiskGame();
			SlotMachineIdle();

			MainScript.minigames.currentMiniGame.UpdateMinigameDisplayByType("playRisk");
		}
		else ServerConnector.instance.SendRequest(new RiskGameRequest(null));
	}
	
	/// <summary>
	/// Unsubscribes before destroying the risk game so no handler fires on a destroyed object.
	/// </summary>
	private void ReleaseRiskGame()
	{
		_riskGame.ActiveStatusEvent -= RiskGameActiveStatusHandler;
		_riskGame.OutgoingEvent -= RiskGameRequestHandler;
		ReleaseCustomGame();
		DestroyImmediate(_riskGame.gameObject, true);
		_riskGame = null;
	}
	
	/// <summary>
	/// Starts a free spin series: marks it started, shows the count and the announcement popup, and
	/// stops any auto spin.
	/// </summary>
	public void FreeSpinsMode(int freeSpinsAmount)
	{
		_freespinInitiated = true;
		TrackersModel.Instance.DoSimpleTrack("slot:freespins:start", null, "slot");
		UpdateFreeSpins(freeSpinsAmount);
		PopupManager.instance.AddPopup(new Popups.Data.FreeSpinsPopupData(freeSpinsAmount));
		StopAutoSpin();
	}
	
	public void UpdateFreeSpins(int freeSpinsAmount)
	{
		TopPanelScript.instance.FreeSpinsPlate.SetAmount (freeSpinsAmount);
	}
	
	/// <summary>
	/// The cleanup runs only when leaving free spins with none left: it hides the plate, re-enables
	/// bets and, if anything was won, shows the total, tracks it and resets the counter. The mode
	/// becomes NORMAL_SPINS in every case.
	/// </summary>
	public void NormalMode()
	{
		if(_mode == SlotMachineMode.FREE_SPINS && MainScript.gameData.slotData.freeSpins == 0)
		{
			TopPanelScript.instance.FreeSpinsPlate.Hide();
			_freespinInitiated = false;
			_betPanel.SetBetButtonsEnabled(true);
			_canSetMaxBet = true;

			if(_freespinWin > 0f)
			{
				PopupManager.instance.AddPopup(new Popups.Data.FreeSpinsEndPopupData(_freespinWin));

				Hashtable parameters = new Hashtable();
				parameters.Add("win_amount", _freespinWin);

				TrackersModel.Instance.DoSimpleTrack("slot:freespins:complete", parameters, "slot");

				_freespinWin = 0f;
				_payoutTextCounterController.SetValue(0d, false);
				_payoutTextCounter.StopWork(true);
			}
		}
		_mode = SlotMachineMode.NORMAL_SPINS;
	}
	
	/// <summary>
	/// _reels is null only if InitScreen never ran, in which case none of these handlers were
	/// added. Removing a handler that is not subscribed has no effect on a C# event.
	/// </summary>
	protected override void OnDestroy()
	{
		if(_reels != null)
		{
			if(_mode == SlotMachineMode.FREE_SPINS) TopPanelScript.instance.FreeSpinsPlate.Hide();

			_reels.LastReelChangeEvent -= AllReelsInOneStateHandler;
			_reels.linesContainer.DisplayStateChange -= LinesContainerStateChangedHandler;

			if(_riskGame != null)
			{
				_riskGame.ActiveStatusEvent -= RiskGameActiveStatusHandler;
				_riskGame.OutgoingEvent -= RiskGameRequestHandler;
			}
			ServerConnector.instance.ServerReply -= ServerEventHandler;
			PopupManager.instance.PopupStatusEvent -= PopupStatusEventHandler;
			PopupManager.instance.NoMorePopupsEvent -= NoMorePopupsEventHandler;
			PopupManager.instance.NoMorePopupsEvent -= RequestBonusGame;
			if(_bonusGame != null)
			{
				_bonusGame.OutgoingEvent -= FinishBonusGame;
			}
		}
		base.OnDestroy();
	}
	

	/// <summary>
	/// Picks one of two spin sounds with equal odds; a draw above 0.5 gives "spin_1".
	/// </summary>
	void playSpinSound()
	{
		string resName;		
		float ran = UnityEngine.Random.Range(0f, 1f);
		if(ran > 0.5f) resName = "spin_1";
		else resName = "spin_2";
		
		SoundManager.Instance.playSfx(resName);
	}
	
	/// <summary>
	/// Picks one of three sounds by thirds; for example a draw of 0.5 is at least 0.33 and below
	/// 0.66, giving "freeSpin_2".
	/// </summary>
	void playFreeSpinsSounds()
	{
		string resName;
		
		float ran = UnityEngine.Random.Range(0f, 1f);
		if(ran < 0.33f) resName = "freeSpin_1";
		else if(ran < 0.66f) resName = "freeSpin_2";
		else resName = "freeSpin_3";
		
		SoundManager.Instance.playSfx(resName);
	}
	
	/// <summary>
	/// Stops every spin sound so a new spin's sound does not overlap the last one.
	/// </summary>
	void StopAllSpinSounds()
	{
		SoundManager.Instance.stopSfx("spin_1");
		SoundManager.Instance.stopSfx("spin_2");
		SoundManager.Instance.stopSfx("freeSpin_1");
		SoundManager.Instance.stopSfx("freeSpin_2");
		SoundManager.Instance.stopSfx("freeSpin_3");
	}

	/// <summary>
	/// Stretches the control panel to the screen width and lays its parts out from left to right
	/// with gaps of 0.09 world units. pixelsToGameUnitsCoefficient turns world widths into
	/// sliced-sprite dimensions. Example: a texel size of 0.01 gives 100, so a screen 10 units wide
	/// becomes a dimension of 1000.
	/// </summary>
	private void RealignElementsToScreen()
	{
		float screenMaxX = MainScript.WorldScreenRectangle.xMax;
		float screenWidth = MainScript.WorldScreenRectangle.width;
		const float offsetValueCoeff = 0.09f;

		Transform machine = transform.Find("SlotMachineComposedUI/SlotControlPanel");
		tk2dSlicedSprite slicedSprite = machine.Find("Background").GetComponent<tk2dSlicedSprite>();
		float pixelsToGameUnitsCoefficient = 1f / slicedSprite.CurrentSprite.texelSize.x;
		Vector2 dimensions = slicedSprite.dimensions;

		dimensions.x = screenWidth * pixelsToGameUnitsCoefficient;
		slicedSprite.dimensions = dimensions;

		// The background is placed at the screen's right edge.
		GOUtils.SetGlobalX(slicedSprite.transform, screenMaxX);

		// The anchor mark splits the panel. The spin button is centered between the mark and the
		// right edge: a mark at 2 and a right edge at 6 put the spin button at 4, with the risk
		// and auto spin buttons on it.
		float stepperBorderPosition = machine.Find("Background/SlotProgressAnchorMark").position.x;

		//trigger and autospin buttons
		Transform spinButton = machine.Find("SpinButton");
		GOUtils.SetGlobalX(spinButton, stepperBorderPosition + (screenMaxX - stepperBorderPosition) * 0.5f);
		GOUtils.SetGlobalX(machine.Find("RiskButton"), spinButton.position.x);
		GOUtils.SetGlobalX(machine.Find("AutoSpinButton"), spinButton.position.x);

		//payments button
		Transform maxBetButton = machine.Find("MaxBetButton");
		// Max Bet's right edge sits one gap left of the anchor mark.
		GOUtils.SetGlobalX(maxBetButton, stepperBorderPosition - offsetValueCoeff - maxBetButton.collider.bounds.size.x * 0.5f);

		Transform paymentButton = machine.Find("PaymentsButton");
		// The payments button's left edge sits 0.054 units right of the screen's left edge.
		GOUtils.SetGlobalX(paymentButton, MainScript.WorldScreenRectangle.xMin + offsetValueCoeff * 0.6f + paymentButton.collider.bounds.size.x * 0.5f);

		Transform openBetButton = machine.Find("OpenBetButton");
		// The bet area runs from one gap right of the payments button to one gap left of Max Bet,
		// and the open bet button sits at 45% of that span.
		float minBetPanelBarrier = paymentButton.position.x + paymentButton.collider.bounds.size.x * 0.5f + offsetValueCoeff;
		float maxBetPanelBarrier = maxBetButton.position.x - maxBetButton.collider.bounds.size.x * 0.5f - offsetValueCoeff;
		GOUtils.SetGlobalX(openBetButton, minBetPanelBarrier + (maxBetPanelBarrier - minBetPanelBarrier) * 0.45f);

		GOUtils.SetGlobalX(machine.Find("BetPanel"), minBetPanelBarrier);

		// The bet background spans from the bet area's left edge to one gap before the open bet
		// button.
		float maxBetBarrierBorder = openBetButton.position.x - openBetButton.collider.bounds.size.x * 0.5f - offsetValueCoeff;
		slicedSprite = machine.Find("BetPanel/BetBg").GetComponent<tk2dSlicedSprite>();
		dimensions = slicedSprite.dimensions;
		dimensions.x = (maxBetBarrierBorder - minBetPanelBarrier) * pixelsToGameUnitsCoefficient;
		slicedSprite.dimensions = dimensions;

		GOUtils.SetGlobalX(machine.Find("BetSelector"), minBetPanelBarrier);

		slicedSprite = machine.Find("BetSelector/SelectorBg").GetComponent<tk2dSlicedSprite>();
		Vector2 selectorDimensions = slicedSprite.dimensions;
		selectorDimensions.x = dimensions.x;
		slicedSprite.dimensions = selectorDimensions;
		slicedSprite = machine.Find("BetSelector/SelectorBg/TopHideLine").GetComponent<tk2dSlicedSprite>();
		selectorDimensions = slicedSprite.dimensions;
		selectorDimensions.x = dimensions.x;
		slicedSprite.dimensions = selectorDimensions;
		slicedSprite = machine.Find("BetSelector/SelectorBg/BottomHideLine").GetComponent<tk2dSlicedSprite>();
		selectorDimensions = slicedSprite.dimensions;
		selectorDimensions.x = dimensions.x;
		slicedSprite.dimensions = selectorDimensions;

		// At this point slicedSprite is BottomHideLine, so the scroll container is centered on
		// that line's bounds.
		Transform betScrollContainer = machine.Find("BetSelector").GetComponentInChildren<BetScrollContainer>().transform;
		GOUtils.SetGlobalX(betScrollContainer, slicedSprite.renderer.bounds.min.x + slicedSprite.renderer.bounds.size.x * 0.5f);

		Transform betScrollItem = machine.gameObject.GetComponentInChildren<BetScrollItem>().transform;

		(betScrollItem.collider as BoxCollider).size = new Vector3(dimensions.x / pixelsToGameUnitsCoefficient, (betScrollItem.collider as BoxCollider).size.y, (betScrollItem.collider as BoxCollider).size.z);
		(betScrollContainer.collider as BoxCollider).size = new Vector3(dimensions.x / pixelsToGameUnitsCoefficient, (betScrollContainer.collider as BoxCollider).size.y, (betScrollContainer.collider as BoxCollider).size.z);

		// Each mask takes the container collider's new width and is rebuilt.
		tk2dUIMask[] masks = betScrollContainer.GetComponentsInChildren<tk2dUIMask>();
		Debug.Log("Found masks: " + masks.Length);
		for(int i = 0; i < masks.Length; i ++)
		{
			Vector2 currentSize = masks[i].size;
			currentSize.x = (betScrollContainer.collider as BoxCollider).size.x;
			masks[i].size = currentSize;
			masks[i].Build();
		}

		
		slicedSprite = betScrollItem.Find("BottomLine").GetComponent<tk2dSlicedSprite>();
		selectorDimensions = slicedSprite.dimensions;
		selectorDimensions.x = dimensions.x;
		slicedSprite.dimensions = selectorDimensions;
		slicedSprite = betScrollItem.Find("ActiveBet").GetComponent<tk2dSlicedSprite>();
		selectorDimensions = slicedSprite.dimensions;
		// The active bet highlight is 98% of the bet width, so it sits inside the row.
		selectorDimensions.x = dimensions.x * 0.98f;
		slicedSprite.dimensions = selectorDimensions;
		
		// The selector is initiated only after all its sprite sizes are set.
		machine.Find("BetSelector").GetComponent<BetSelector>().InitiateBetSelector();

		GOUtils.SetGlobalX(machine.Find("BetPanel/BetText"), minBetPanelBarrier + (maxBetBarrierBorder - minBetPanelBarrier) * 0.5f);
		GOUtils.SetGlobalX(machine.Find("BetPanel/BetTitle"), minBetPanelBarrier + (maxBetBarrierBorder - minBetPanelBarrier) * 0.5f);

		
		// The win panel runs from one gap right of the open bet button to the bet area's right
		// limit, with its text and title centered in it.
		GOUtils.SetGlobalX(machine.Find("WinPanel"), openBetButton.position.x + openBetButton.collider.bounds.size.x * 0.5f + offsetValueCoeff);
		float widePanelMinBarrier = openBetButton.position.x + openBetButton.collider.bounds.size.x * 0.5f + offsetValueCoeff;

		slicedSprite = machine.Find("WinPanel/WinBg").GetComponent<tk2dSlicedSprite>();
		dimensions = slicedSprite.dimensions;
		dimensions.x = (maxBetPanelBarrier - widePanelMinBarrier) * pixelsToGameUnitsCoefficient;
		slicedSprite.dimensions = dimensions;

		GOUtils.SetGlobalX(machine.Find("WinPanel/WinText"), widePanelMinBarrier + (maxBetPanelBarrier - widePanelMinBarrier) * 0.5f);
		GOUtils.SetGlobalX(machine.Find("WinPanel/WinTitle"), widePanelMinBarrier + (maxBetPanelBarrier - widePanelMinBarrier) * 0.5f);

		// The progress bar spans from the payments button's left edge to the spin button's left
		// edge.
		GOUtils.SetGlobalX(machine.Find("SlotProgress"), paymentButton.position.x - paymentButton.collider.bounds.size.x * 0.5f);
		slicedSprite = machine.Find("SlotProgress/ProgressBar/ProgressBg").GetComponent<tk2dSlicedSprite>();
		float progressBarLength = spinButton.position.x - spinButton.collider.bounds.size.x * 0.5f - (paymentButton.position.x - paymentButton.collider.bounds.size.x * 0.5f);
		dimensions = slicedSprite.dimensions;
		dimensions.x = progressBarLength * pixelsToGameUnitsCoefficient;
		slicedSprite.dimensions = dimensions;

		// The progress line is scaled to run from its current left edge to the anchor mark, then
		// re-centered so that left edge stays put.
		Transform progressLine = machine.Find("SlotProgress/ProgressBar/ProgressLine");
		float progressLineMinX = progressLine.position.x - progressLine.renderer.bounds.size.x * 0.5f;
		float progressLineChangeRate = stepperBorderPosition - progressLineMinX;
		GOUtils.SetObjectScale(progressLine, progressLineChangeRate / progressLine.renderer.bounds.size.x, 0f, 0f, ModifyConstants.X);
		GOUtils.SetGlobalX(progressLine, progressLineMinX + progressLine.renderer.bounds.size.x * 0.5f);

		// The open bet collider is widened to cover from the bet area's left edge to one gap
		// before the win panel. Its center is moved so the right edge stays where it was: an old
		// width of 1 and a new width of 4 give a center of -1.5, spanning -3.5 to 0.5.
		float openBetColliderWidth = widePanelMinBarrier - minBetPanelBarrier - offsetValueCoeff;
		BoxCollider bc = machine.Find("OpenBetButton").collider as BoxCollider;
		Vector3 size = bc.size;
		float collPanelHalfWidth = size.x * 0.5f;
		size.x = openBetColliderWidth;
		bc.size = size;

		size = bc.center;
		size.x = -openBetColliderWidth * 0.5f + collPanelHalfWidth;
		bc.center = size;
	}
}
