/*
 * Runs the display of winning paylines after a spin. SetReels must come before SetPayLines, which
 * stores the winning lines and subscribes to every reel's state events. Once all reels are idle, a
 * big-win popup is queued when payout reaches five times the total bet and the lines follow after
 * it closes; otherwise they are shown at once. Several lines are first drawn together for two
 * seconds, then each line is shown in turn with borders, raised icons and animations for a time
 * chosen by its sound. HideAllLines stops this and returns to IDLE.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ratings;
using Popups.Data;

public class LinesContainerScript : AdvancedMonoBehaviour {
	public delegate void LinesContainerStateHandler(LinesDisplayState state);
	public delegate void NoParamsHandler();

	/// <summary>
	/// Raised only when the state really changes and the change is not silent.
	/// </summary>
	public event LinesContainerStateHandler DisplayStateChange;

	private const string REMOVABLE_LINE_NAME = "removableLineName";
	
	private BaseLineDisplay currentLineDisplay;
	private BaseBorderDisplay currentBordersDisplay;
	
	private LinesDisplayState _state;
	private ObjectPool<PayLine> linesPool;
	
	private int currentLineIndex;
	
	private SingleReelScript[] reels;
	private List<tk2dSprite> modifiedSprites;
	
	private ReelsScript _reelsScript;
	
	private GameObjectPool _iconAnimatorPool;
	private NoParamsHandler _iconHighlightEndHandler;
	
	private float _linePlayTime;

	public bool quickDisplayMode = false;
	
	protected override void InitInstance () {
		// Pooled animators are clones of the static sprite prefab with an animator added, used to
		// play win animations over icons.
		tk2dSpriteAnimator iconAnimator = GOUtils.CloneGameObject(GlobalResScript.instance.StaticSpritePrefab).AddComponent<tk2dSpriteAnimator>();
		_iconAnimatorPool = new GameObjectPool(iconAnimator.gameObject, true);
		
		modifiedSprites = new List<tk2dSprite>();
		
		currentBordersDisplay = transform.Find("BorderDisplay").GetComponent<BaseBorderDisplay>();
		// Five borders are prepared; more framed icons than that reuse borders in a ring.
		currentBordersDisplay.InitBorders(5);
		currentBordersDisplay.HideBorders();
		
		currentLineDisplay = transform.Find("LineDisplay").GetComponent<BaseLineDisplay>();
		currentLineDisplay.Init(new Vector2(0, 0), GlobalResScript.instance.IconSize);
		currentLineDisplay.gameObject.SetActive(false);
		
		SetState(LinesDisplayState.IDLE, true);
		
		base.InitInstance();
	}
	
	public void SetReels(ReelsScript reelsScript, SingleReelScript[] reels) {
		RequestInitialization();
		
		this._reelsScript = reelsScript;
		this.reels = reels;
	}
	
	private void SingleReelStateChangeHandler(SingleReelScript modifiedReelScript) {
		// Acts only when the reel that changed is idle and all reels are idle, which marks the end
		// of the spin.
		if(modifiedReelScript.State == ReelState.IDLE && _reelsScript.AllReelsInState(ReelState.IDLE)) {
			float curTotalBet = MainScript.gameData.slotData.Bets.PrevBet * MainScript.DEFAULT_LINES_AMOUNT;
			// With a total bet of 20, a payout of 100 gives a factor of 5, which reaches the popup
			// threshold.
			float winFactor = MainScript.gameData.slotData.Result.totalPayout / curTotalBet;
			
			if(winFactor >= 5f) {
				// The handler is attached before the popup is added so its closing is not missed;
				// it detaches itself afterwards.
				PopupManager.instance.PopupStatusEvent += PopupStatusEventHandler;
				PopupManager.instance.AddPopup(new BigWinPopupData(winFactor, MainScript.gameData.slotData.Result.totalPayout));
			} else {
				ShowLines();
			}
		}
	}

	private void ShowLines()
	{
		// Detaching here keeps later reel events from restarting the display until SetPayLines
		// subscribes again.
		StateChangeListener(false);
		
		// More than one line: all lines together after 0.3 s. Exactly one: straight to the
		// per-line cycle. None or no pool: back to IDLE.
		if(linesPool != null && linesPool.BusySize > 0)
		{
			if(linesPool.BusySize > 1)
			{
				StartCoroutine(DelayShowAllLines(0.3f));
			}
			else
			{
				StartDisplaySingleLines();
			}
		}
		else
		{
			FinalizeDisplayLines();
		}
	}
	
	private void DispatchStateChange() {
		if(DisplayStateChange != null) {
			DisplayStateChange(_state);
		}
	}
	
	public void SetPayLines(ObjectPool<PayLine> payLinesPool) {
		SetState(LinesDisplayState.DISPLAY_ALL_LINES, false);
		linesPool = payLinesPool;
		
		StateChangeListener(true);
	}
	
	private void StateChangeListener(bool enabled) {
		for(int i = 0; i < reels.Length; i++) {
			if(enabled) {
				reels[i].ReelStateChange += SingleReelStateChangeHandler;
			} else {
				reels[i].ReelStateChange -= SingleReelStateChangeHandler;
			}
		}
	}
	
	private IEnumerator DelayShowAllLines(float seconds) {
		if(seconds > 0f) {
			yield return new WaitForSeconds(seconds);
		}
		
		ShowAllLines();
		// After two seconds the lines are cleared and either the display ends (quickDisplayMode)
		// or the per-line cycle begins.
		StartCoroutine(DelayHideAllLines(2f));
	}
	
	private IEnumerator DelayHideAllLines(float hideAfterSeconds) {
		if(hideAfterSeconds > 0f) {
			yield return new WaitForSeconds(hideAfterSeconds);
		}
		
		ClearAllLines();

		if(quickDisplayMode)
		{
			FinalizeDisplayLines();
		}
		else
		{
			StartDisplaySingleLines();
		}
	}
	
	private void StartDisplaySingleLines() {
		SetState(LinesDisplayState.DISPLAY_BY_LINE, false);
		currentLineDisplay.gameObject.SetActive(true);
		currentLineIndex = 0;
		
		ShowSingleLine();
	}
	
	private void ShowAllLines() {
		SoundManager.Instance.playSfx("show_all_line");
		
		currentLineDisplay.gameObject.SetActive(true);
		for(int i = 0; i < linesPool.BusySize; i++) {
			currentLineDisplay.ShowSingleLine(linesPool.busyInstances[i]);
		}
	}
	
	private void ClearAllLines() {
		currentLineDisplay.HideAllLines();
	}
	
	public void HideAllLines() {
		// Stopping coroutines cancels any pending delay or per-line timer so the cycle cannot
		// resume after hiding.
		StopAllCoroutines();
		
		currentBordersDisplay.HideBorders();
		
		HideModifiedIcons();	
		modifiedSprites.Clear();
		
		ClearAllLines();
		FinalizeDisplayLines();
		
		// A pending highlight callback is called once and cleared.
		if(_iconHighlightEndHandler != null) {
			_iconHighlightEndHandler();
			_iconHighlightEndHandler = null;
		}
	}
	
	private void FinalizeDisplayLines() {
		ClearAllLines();
		SetState(LinesDisplayState.IDLE, false);
	}
	
	private void SetState(LinesDisplayState newState, bool silent = false) {
		// Setting the current state again does nothing; silent updates the field without raising
		// DisplayStateChange.
		if(_state != newState) {
			_state = newState;
			
			if(silent) {
				return;
			}
			
			DispatchStateChange();
		}
	}
	
	private void ShowSingleLine() {		
		// Ends the loop in which ShowLineDuringSeconds advances the index and calls back here;
		// after the last line the display goes idle.
		if(currentLineIndex >= linesPool.BusySize) {
			FinalizeDisplayLines();
			return;
		}
		
		PayLine winLine = linesPool.busyInstances[currentLineIndex];
		
		currentLineDisplay.HideAllLines();
		currentLineDisplay.ShowSingleLine(winLine);
		
		// This also sets _linePlayTime, which the timer at the end of this method uses.
		playPaylineSound(winLine);
		
		tk2dSprite iconSprite;
		
		int count = 0;
		int firstIndex = -1;
		int index;
		int icon;
		int i;
		
		for(i = 0; i < winLine.iconIndexes.Length; i++) {
			// The reel's resultsIcons are indexed in reverse of the line's row index.
			index = 2 - winLine.iconIndexes[i];
			// Finds the first run of iconCount icons that equal the line's icon or icon id 0. A
			// mismatch resets the run only while it is shorter than iconCount. For icon 3, icons
			// 5,3,0,3 and iconCount 3: the run starts at reel 1 and breaks at reel 3.
			if(reels[i].resultsIcons[index] == winLine.iconId || reels[i].resultsIcons[index] == 0) {
				count++;
				
				if(firstIndex == -1) {
					firstIndex = i;
				}
				
				if(count == winLine.iconCount) {
					break;
				}
			}
			else if(count < winLine.iconCount) {
				count = 0;
				firstIndex = -1;
			}
		}
		
		count = 0;
		
		currentBordersDisplay.HideBorders();
		currentBordersDisplay.SetCurrentLineId(winLine.id);
		
		for(i = 0; i < winLine.iconIndexes.Length; i++) {
			index = 2 - winLine.iconIndexes[i];
			icon = reels[i].resultsIcons[index];
			
			// Marks iconCount positions from firstIndex onward without rechecking them; if no run
			// was found, firstIndex stays -1 and marking starts at the first reel.
			if(i >= firstIndex && count < winLine.iconCount) {
				
				count++;
				
				iconSprite = reels[i].GetIconSprite(index);
				
				currentBordersDisplay.ShowSingleBorderAbove(iconSprite);
				
				// Raised icons go back to "NormalSlotIcons" in HideModifiedIcons after each line.
				iconSprite.renderer.sortingLayerName = "WinSlotIcons";
				modifiedSprites.Add(iconSprite);
				
				tk2dSpriteAnimationClip iconAnimationClip = GlobalResScript.instance.currentSlotRes.GetIconAnimation(icon);
				if(iconAnimationClip != null) {
					AddAnimatorAboveIcon(iconSprite, iconAnimationClip);
				}
			}
		}
		
		StartCoroutine(ShowLineDuringSeconds(_linePlayTime));
	}
		
	
	private void AddAnimatorAboveIcon(tk2dSprite iconSprite, tk2dSpriteAnimationClip iconAnimationClip) {
		tk2dSpriteAnimator iconAnimator = _iconAnimatorPool.GetInstance().GetComponent<tk2dSpriteAnimator>();
		// The -0.05 z offset puts the animation in front of the icon it covers.
		GOUtils.CloneGlobalPos(iconAnimator.gameObject, iconSprite.gameObject, 0f, 0f, -0.05f);
		
		iconAnimator.renderer.sortingLayerName = "WinSlotIcons";
		
		// On completion the animator is returned to the pool.
		iconAnimator.AnimationCompleted = IconAnimationCompleteHandler;
		iconAnimator.Play(iconAnimationClip);
	}
	
	/// <summary>
	/// The handler runs when the last animation ends, or at once if the icon has no clip; with a
	/// clip but no matching icon it waits for HideAllLines.
	/// </summary>
	public void HighlightAllIcons(int iconId, NoParamsHandler handler) {
		_iconHighlightEndHandler = handler;
		tk2dSpriteAnimationClip iconAnimationClip = GlobalResScript.instance.currentSlotRes.GetIconAnimation(iconId);
		if(iconAnimationClip != null) {
			for(int i = 0; i < reels.Length; i++) {
				int[] icons = reels[i].resultsIcons;
				for(int j = 0; j < icons.Length; j++) {
					if(icons[j] == iconId) {
						AddAnimatorAboveIcon(reels[i].GetIconSprite(j), iconAnimationClip);
					}
				}
			}
		} else {
			_iconHighlightEndHandler();
			_iconHighlightEndHandler = null;
		}
	}
	
	private void IconAnimationCompleteHandler(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
		animator.Stop();
		_iconAnimatorPool.ReleaseInstance(animator.gameObject);
		// A busy count of zero means the last running animation has just ended.
		if(_iconAnimatorPool.busyAmount == 0 && _iconHighlightEndHandler != null) {
			_iconHighlightEndHandler();
			_iconHighlightEndHandler = null;
		}
	}
	
	private void HideModifiedIcons() {
		foreach(tk2dSprite iconSprite in modifiedSprites) {
			iconSprite.renderer.sortingLayerName = "NormalSlotIcons";
		}
		// ReleaseAll returns running animators without calling IconAnimationCompleteHandler.
		_iconAnimatorPool.ReleaseAll();
	}
	
	private IEnumerator ShowLineDuringSeconds(float seconds) {
		if(seconds > 0f) {
			yield return new WaitForSeconds(seconds);
		}
		
		currentLineIndex++;
		
		currentBordersDisplay.HideBorders();
		
		HideModifiedIcons();
		
		ShowSingleLine();
	}
	
	
	
	/****************************************************************
	 * 
	 * SOUND SYSTEM CALLBACKS
	 * 
	 * 
	 */
	
	private void playPaylineSound(PayLine payline)
	{
		// For icon counts other than 2 to 5 no case matches, so _linePlayTime keeps the previous
		// line's value.
		string id = string.Empty;
		
		switch(payline.iconCount)
		{
			case 2:
				id = playSmallPaylineSound(payline.iconId);
				break;
				case 3:
				id = playNormalPaylineSound(payline.iconId);
				break;
				case 4:
				id = playMediumPaylineSound(payline.iconId);
				break;
				case 5:
				id = playBigPaylineSound(payline.iconId);
				break;
		}
		
		getDelayedCallToNextPayline(id);
		SoundManager.Instance.playSfx(id);
	}
	
	/// <summary>
	/// The sound depends on the icon id thresholds; a four-icon line of icon 6 gives
	/// "letters_big_medium_win", which holds the line for 2 s.
	/// </summary>
	private string playSmallPaylineSound(int type)
	{
		string currentId;

		if(type <= 4)
		{
			currentId = "pictures_small_win";
		}
		else
		{
			currentId = "letters_small_win";
		}
		
		return currentId;
	}
	
	private string playNormalPaylineSound(int type)
	{
		string currentId;
		
		if(type <= 3)
		{
			currentId = "pictures_small_win";
		}
		else if(type <= 5)
		{
			currentId = "pictures_medium_medium_win";
		}
		else
		{
			currentId = "letters_small_win";
		}
		
		return currentId;
	}
	
	private string playMediumPaylineSound(int type)
	{
		string currentId;
		
		if(type <= 5)
		{
			currentId = "pictures_big_win";
		}
		else if(type <= 7)
		{
			currentId = "letters_big_medium_win";
		}
		else
		{
			currentId = "letters_smoll_medium_win";
		}
		
		return currentId;
	}
	
	private string playBigPaylineSound(int type)
	{
		string currentId;
		
		if(type <= 5)
		{
			currentId = "pictures_big_win";
		}
		else if(type <= 7)
		{
			currentId = "letters_big_big_win";
		}
		else
		{
			currentId = "letters_smoll_big_win";
		}
		
		return currentId;
	}
	
	/// <summary>
	/// Sound ids not listed leave _linePlayTime unchanged.
	/// </summary>
	private void getDelayedCallToNextPayline(string soundId)
	{
		switch(soundId)
		{
			case "letters_smoll_medium_win":
			case "letters_small_win":
				_linePlayTime = 1.5f;
				break;
			case "letters_big_medium_win":
			case "pictures_small_win":
			case "pictures_medium_medium_win":
				_linePlayTime = 2f;
				break;
			case "letters_smoll_big_win":
				_linePlayTime = 3f;
				break;
			case "letters_big_big_win":
				_linePlayTime = 4f;
				break;
			case "pictures_big_win":
				_linePlayTime = 6f;
				break;
		}
	}
	
	
	private void PopupStatusEventHandler(PopupData popupData, bool opened) {
		// Only the closing of "BigWinPopup" continues the display; other popups are ignored.
		if(popupData.type == "BigWinPopup" && !opened) {
			PopupManager.instance.PopupStatusEvent -= PopupStatusEventHandler;
			ShowLines();
		}
	}
	
	protected override void OnDestroy() {
		// Detaches in case the object is destroyed while a big-win popup is still pending.
		if(PopupManager.instance != null) {
			PopupManager.instance.PopupStatusEvent -= PopupStatusEventHandler;
		}
		
		base.OnDestroy();
	}
} 
