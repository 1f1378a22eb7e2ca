/*
 * Slides a bet list panel up from the bottom of the screen and back down. InitiateBetSelector must
 * run first: it sets the open and closed heights, builds the list items, and subscribes to panel
 * toggles, the list's close event and bet list changes. A HoverPanel toggle starts a 0.4 second
 * tween. The list's collider is enabled only when the opening tween completes, so clicks reach the
 * list only while it is fully open.
 */
using System.Collections.Generic;
using UnityEngine;

public class BetSelector : TweenedValueComponent {

	/// <summary>
	/// Set to true whenever the list's close event closes the panel; nothing here resets it.
	/// </summary>
	public static bool CLOSED_BY_USER = false;

	private float _openYCoord;
	private float _closeYCoord;

	private HoverPanel _panelComponent;
	private BetScrollContainer _betScrollContainer;

	//need for testing and create items
	private static int[] lockedBets = new int[] { 1, 2, 5, 10, 20, 50, 100 };

	public void InitiateBetSelector(){

		// Snaps the panel to the screen's bottom edge, keeping x and z.
		Vector3 initialPos = new Vector3 (transform.position.x, MainScript.WorldScreenRectangle.yMin, transform.position.z);
		transform.position = initialPos;
		// The closed height is one unit below the screen bottom and the open height 2.95 units
		// above it.
		_closeYCoord = initialPos.y - 1.0f;
		_openYCoord = _closeYCoord + 3.95f;
		// The list is filled while the panel sits at its open height and is moved back to closed
		// afterwards. RefreshBetsList and CorrectToBet repeat the same open, change, close order.
		InitTweenedValue(_openYCoord);
		ProcessUpdatedValue();

		_panelComponent = gameObject.AddComponent<HoverPanel>();
		_panelComponent.InitPanel("SlotConfigScroll", false, "SlotConfigScroll");
		_panelComponent.AddHandler(PanelSwitchHandler);
		_betScrollContainer = transform.Find ("SelectorScroll").GetComponent<BetScrollContainer>();
		_betScrollContainer.selectorClosedEvent += CloseSelector;
		_betScrollContainer.InitiateContainer(false);
		List<int> loadedBetList = MainScript.gameData.slotData.Bets.BetList;
		List<object> betItemsData = new List<object> ();
		for(int i = 0; i < loadedBetList.Count; i++){
			// Inserting at index 0 reverses the order: a bet list of 1, 2, 5 gives items 5, 2, 1.
			betItemsData.Insert(0, new BetScrollData( loadedBetList[i], false ));
			Debug.Log("bet value: " + i + " = " + loadedBetList[i]);
		}
		// Pads the list to five items with locked entries taken from lockedBets at the current
		// count. With three bets, 10 and then 20 are added in front, giving 20, 10, 5, 2, 1.
		while(betItemsData.Count < 5){
			betItemsData.Insert(0, new BetScrollData( lockedBets[betItemsData.Count], true ));
		}
		_betScrollContainer.SetItemsData(betItemsData);
		InitTweenedValue(_closeYCoord);
		ProcessUpdatedValue();
		// Stays off until the panel finishes opening.
		_betScrollContainer.collider.enabled = false;

		MainScript.gameData.slotData.Bets.BetListChanged += RefreshBetsList;
	}

	private void RefreshBetsList(int currentBet){
		InitTweenedValue(_openYCoord);
		ProcessUpdatedValue();
		List<int> loadedBetList = MainScript.gameData.slotData.Bets.BetList;
		List<object> betItemsData = new List<object> ();
		for(int i = 0; i < loadedBetList.Count; i++){
			betItemsData.Insert(0, new BetScrollData( loadedBetList[i], false ));
		}
		while(betItemsData.Count < 5){
			betItemsData.Insert(0, new BetScrollData( lockedBets[betItemsData.Count], true ));
		}
		_betScrollContainer.SetItemsData(betItemsData);
		InitTweenedValue(_closeYCoord);
		ProcessUpdatedValue();
	}

	public void CorrectToBet(){
		InitTweenedValue(_openYCoord);
		ProcessUpdatedValue();
		_betScrollContainer.ScrollToItem(MainScript.gameData.slotData.Bets.CurrentBet);
		InitTweenedValue(_closeYCoord);
		ProcessUpdatedValue();
	}

	/// <summary>
	/// Runs on the list's close event. Deactivating the panel calls PanelSwitchHandler with false,
	/// which slides it down.
	/// </summary>
	private void CloseSelector(){
		CLOSED_BY_USER = true;
		_betScrollContainer.collider.enabled = false;
		_panelComponent.DeactivateOutside();
	}

	public HoverPanel hoverPanel{
		get{
			return _panelComponent;
		}
	}

	private void PanelSwitchHandler(bool status, HoverPanel panel){
		// Opening tweens to the open height, after which SelectorOpened unblocks the panel and
		// enables list clicks. Closing disables list clicks first and unblocks the panel only
		// after the slide down finishes.
		if(status){
			Holoville.HOTween.HOTween.To(this, 0.4f, new Holoville.HOTween.TweenParms().NewProp(TWEEN_VAL_NAME, _openYCoord).OnComplete(SelectorOpened));
		} else {
			_betScrollContainer.collider.enabled = false;
			Holoville.HOTween.HOTween.To(this, 0.4f, new Holoville.HOTween.TweenParms().NewProp(TWEEN_VAL_NAME, _closeYCoord).OnComplete(panel.UnblockInteractive));
		}
	}

	private void SelectorOpened(){
		_panelComponent.UnblockInteractive();
		_betScrollContainer.collider.enabled = true;
	}

	//modify parameters specified in initial settings
	protected override void ProcessUpdatedValue(){
		// Only Y is taken from the tweened value, so every tween or InitTweenedValue call moves
		// the panel vertically.
		gameObject.SetGlobalPosTo(0.0f, _pTweenedValue, 0.0f, ModifyConstants.Y);
	}

	protected override void OnDestroy(){
		// Unsubscribes from bet list changes only while AppStarter.instance is non-null.
		if(AppStarter.instance != null){
			MainScript.gameData.slotData.Bets.BetListChanged -= RefreshBetsList;
		}
		base.OnDestroy ();
	}
}
