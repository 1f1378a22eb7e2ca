/*
 * Runs the lobby screen: it lays out a grid of slot buttons between two side masks, shows one page
 * of the sorted slot list at a time, and changes pages with a two-step slide. InitInstance places
 * the gifts button, the wheel and both masks against the screen edges, then calls InitScreen,
 * which sizes the grid from the space between the masks, builds the button pool and page marks,
 * and fills page 0. Swipes and page-mark clicks set _pageChanger and run a hide tween, swap the
 * page content, then run a show tween. _animationInProgress blocks further page changes until the
 * show tween finishes. While the object is enabled, coroutines refresh the bonus displays and poll
 * for gifts, and server bonus replies update the slot list and the buttons.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Popups.Data;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class LobbyScript : GameScreenScript {
	/// <summary>
	/// One mark per page, indexed by page number; the first comes from the scene and the rest are
	/// cloned in InitScreen.
	/// </summary>
	private PageMarkScript[] 			pageMarks;
	/// <summary>
	/// A fixed pool of inPage buttons that is reused for every page; DisplayCurrentPage fills them
	/// and hides the unused ones.
	/// </summary>
	private LobbyElementNormalScript[]	slotButtons;
	
	private int							totalPages,currentPage;
	/// <summary>
	/// These defaults are replaced in InitScreen by values computed from the width between the
	/// masks.
	/// </summary>
	private int							inPage = 6;
	private int							inRow = 3;
	
	/// <summary>
	/// The y value is the y of the top row; InitScreen recomputes x so the grid is centred
	/// horizontally.
	/// </summary>
	private Vector2						leftPos = new Vector2(-2.15f,0.4f);
	private Vector2						currentPos;

	private float 						padding = 0.1f;

	/// <summary>
	/// Holds the ids sent in one collect-all request; it is cleared and refilled on each click.
	/// </summary>
	private ArrayList					_getSlotBonusIds;
	
	private tk2dUIItem					_collectAllButton;
	private tk2dUIItem					_giftsButton;
	
	private GameObject					_buttonsContainer;
	private GameObject					_hasGiftsObject;
	private GameObject					_socialButtons;
	
	/// <summary>
	/// The container x recorded in InitScreen; both slide tweens start or end here.
	/// </summary>
	private float						_originButtonsX;
	/// <summary>
	/// Set to the width of the container collider, so one slide moves a page fully across the
	/// visible area.
	/// </summary>
	private float						_animateDistance;
	private float						_animateDuration = 0.2f;
	/// <summary>
	/// The left end of the current slide range; the container x is _minButtonsX + _tweenValue *
	/// _animateDistance.
	/// </summary>
	private float						_minButtonsX;
	
	private float						_tweenValue;
	
	private bool						_increaseAlpha;
	
	/// <summary>
	/// Signed page offset for the pending change: +1 for a swipe to the next page, -1 for the
	/// previous page, or any difference when a page mark is clicked.
	/// </summary>
	private int							_pageChanger;
	
	/// <summary>
	/// Records whether sound was muted when the lobby music was started, so closing the settings
	/// popup with sound on can start the music.
	/// </summary>
	private bool						_musicStartedMuted;
	
	private bool						_animationInProgress;

	/// <summary>
	/// HOTween animates this property by its name, "tweenValue", and every value it sets moves the
	/// button container at once.
	/// </summary>
	public	float	tweenValue {
		set {
			_tweenValue 		=	value;
			
			UpdateTweenValue();
		}
		
		get {
			return _tweenValue;
		}
	}
	
	void Start() {
		RequestInitialization();
		GlobalResScript.instance.CleanUpSlotResources();
		SoundManager.Instance.playMusic("lobbyMusic");
		_musicStartedMuted	=	SoundManager.Instance.muteAllSound;
	}

	/// <summary>
	/// trackerSent is static, so the startup event is tracked once even if the lobby is built again
	/// later.
	/// </summary>
	protected override void InitInstance () {
		if (!trackerSent) {
			
			trackerSent =	true;
			
			TrackersModel.Instance.DoSimpleTrack("startup:complete", new Hashtable() {{"game_open_time",Time.realtimeSinceStartup}}, "startup");
			
		}
		
		base.InitInstance();
		
		_getSlotBonusIds						= new ArrayList();

		_collectAllButton						= transform.Find("BottomButtons/CollectAllBonuses").gameObject.GetComponent<tk2dUIItem>();
		_giftsButton							= transform.Find("BottomButtons/SocialButtons/GiftsButton").gameObject.GetComponent<tk2dUIItem>();
		
		_collectAllButton.OnClick				+= CollectAllBonusesClick;
		_giftsButton.OnClick					+= GiftsButtonClick;
		
		// Places the gifts button against the right screen edge, with a 0.1 margin beyond half its
		// width.
		GOUtils.SetGlobalX(_giftsButton.transform, MainScript.WorldScreenRectangle.xMax - _giftsButton.collider.bounds.size.x * 0.5f - 0.1f);
		
		_hasGiftsObject							= _giftsButton.gameObject.transform.Find("NewGifts").gameObject;
		_socialButtons							= transform.Find("BottomButtons/SocialButtons").gameObject;
		
		WheelScript 							wheel							= gameObject.GetComponentInChildren<WheelScript>();
		wheel.ReadWheelData(MainScript.gameData.user.level.wheelData);
		float 									originWheelX					= wheel.transform.position.x;
		// The wheel is moved to the left screen edge. The left mask is moved by the same amount
		// plus a margin, so the icon area starts after the wheel.
		GOUtils.SetGlobalX(wheel.transform, MainScript.WorldScreenRectangle.xMin);
		GOUtils.AddObjectPosition(transform.Find("IconsMaskLeft"), wheel.transform.position.x - originWheelX + padding + 0.1f, 0, 0);
		
		tk2dUIMask 								rightMask						=	transform.Find("IconsMaskRight").GetComponent<tk2dUIMask>();
		// The centre is set to xMax - padding + half the width, which puts the mask's left edge
		// padding inside the right screen edge.
		GOUtils.SetGlobalPosTo(rightMask.gameObject, MainScript.WorldScreenRectangle.xMax - padding + rightMask.size.x * 0.5f, 0, 0, ModifyConstants.X);
		
		AppStarter.instance.CheckRunningVersion("lobby");
		
		InitScreen(MainScript.instance);
	}
	
	/// <summary>
	/// Shows the badge with the number of received gifts, or hides it when there are none.
	/// </summary>
	private	void	UpdateAvailableGifts() {
		
		if (pMainScript.friendsManager.receivedGifts.Count > 0) {
			
			_hasGiftsObject.SetActive(true);
			_hasGiftsObject.GetComponentInChildren<tk2dTextMesh>().text	=	pMainScript.friendsManager.receivedGifts.Count.ToString();
			
		} else {
			
			_hasGiftsObject.SetActive(false);
			
		}
		
	}

	/// <summary>
	/// A slot is collected only if it is opened, has mobile resources, is in the cache and has its
	/// bonus ready. UpdateCollectAllBonusesState uses the same test to decide whether this button
	/// is shown. No request is sent when no slot qualifies.
	/// </summary>
	private void CollectAllBonusesClick () {
		int				 	currentSeconds					=	MainScript.GetCurrentSeconds();
		
		_getSlotBonusIds.Clear();
		
		foreach (SlotDescriptionData slotData in MainScript.gameData.slotList) {
			if (!slotData.opened || !slotData.hasMobileResources || !GlobalResScript.instance.HasSlotInCache(slotData.id) || !slotData.BonusReady(currentSeconds)) {
				continue;
			}

			_getSlotBonusIds.Add(slotData.id);
			
			Debug.Log("Will collect bonus for " + slotData.name + " / " + slotData.bonusAmount);
			
		}
		
		if (_getSlotBonusIds.Count > 0) {
			ServerConnector.instance.CollectSlotBonus(_getSlotBonusIds);
			SoundManager.Instance.playSfx("slotsBonusCollectAll");
		}
		
	}
	
	private void GiftsButtonClick () {
		
		PopupManager.instance.AddPopup(new FriendsGiftsPopupData());
		
	}

	/// <summary>
	/// This relies on InitInstance having already placed both masks, because the grid width, the
	/// collider and the slide distance are all derived from them.
	/// </summary>
	public void InitScreen(MainScript mainScriptInstance) {

		base.InitScreen(mainScriptInstance);
		TopPanelScript.instance.LobbyModeEnable();

		
		_buttonsContainer						=	transform.Find("ButtonsContainer").gameObject;

		_originButtonsX							=	_buttonsContainer.transform.position.x;
		
		BoxCollider 				containerCollider	=	_buttonsContainer.GetComponent<BoxCollider>();
		tk2dUIMask 					leftMask 			=	transform.Find("IconsMaskLeft").GetComponent<tk2dUIMask>();
		tk2dUIMask 					rightMask 			=	transform.Find("IconsMaskRight").GetComponent<tk2dUIMask>();
		
		// leftMaskX is the right edge of the left mask and rightMaskX is the left edge of the
		// right mask; the grid fits between them.
		float 						leftMaskX			=	leftMask.transform.position.x + leftMask.size.x * 0.5f;
		float 						rightMaskX			=	rightMask.transform.position.x - rightMask.size.x * 0.5f;
		Vector3						size				=	containerCollider.size;
		// The container collider is resized to cover this whole gap, so a swipe on the empty space
		// between icons is still caught.
		size.x											=	rightMaskX - leftMaskX;
		size.y											=	leftMask.size.y;
		containerCollider.size							=	size;
		Vector3						center				=	containerCollider.center;
		center.x										=	leftMaskX + (rightMaskX - leftMaskX) * 0.5f;
		center.y										=	0;
		containerCollider.center						=	center;
		
		GameObject initButton 						= transform.Find("ButtonsContainer/SlotButton").gameObject;
		
		Bounds buttonBounds									= initButton.transform.Find("Pad").renderer.bounds;
		Vector2 elementDistance								= new Vector2(0.24f, 0.24f);
		
		Debug.Log("button pad is " + buttonBounds.size.x + " ; " + buttonBounds.size.y);
		
		// Counts how many pads and gaps fit in the gap. For example, a width of 8.0 with a pad of
		// 1.6 and a gap of 0.24 gives floor(8.0 / 1.84) = 4 buttons per row, and therefore 8 per
		// page over two rows.
		inRow 												= Convert.ToInt32(Math.Floor((rightMaskX - leftMaskX) / (buttonBounds.size.x + elementDistance.x)));
		
		inPage												= inRow * 2;
		
		// Splits the unused width evenly on both sides. With the numbers above, 4*1.6 + 3*0.24 =
		// 7.12, leaving 0.88, so the first column starts 0.44 after leftMaskX.
		leftPos.x 											= leftMaskX + (rightMaskX - leftMaskX - (buttonBounds.size.x * inRow + elementDistance.x * (inRow - 1))) * 0.5f;
		
		currentPos.x 										= leftPos.x;
		currentPos.y 										= leftPos.y;
		
		GOUtils.SetGlobalX(_collectAllButton.transform, leftMaskX + (rightMaskX - leftMaskX) * 0.5f);//center of free space
		
		#region build the page
		slotButtons											= new LobbyElementNormalScript[inPage];
		HorizontalSwipeCatcher 		swiper					= null;
		
		for (int i = 0; i < inPage; i++) {
			
			slotButtons[i] 									= CreateSlotButton (initButton, currentPos.x, currentPos.y); 
			slotButtons[i].name								= "SlotButton_" + i;
			
			// After every inRow-th button the position drops one row and returns to the left
			// column; for example, with 4 per row this happens after i = 3.
			if (i > 0 && (i+1) % inRow == 0) {
				currentPos.y 	-= buttonBounds.size.y + elementDistance.y;
				currentPos.x	 = leftPos.x;
			} else {
				currentPos.x 	+= buttonBounds.size.x + elementDistance.x;
			}
			
			// Each button has its own swipe catcher, so a tap reaches SwipeEventHandler with
			// swipeValue 0 and is then passed on to that button.
			swiper						=	slotButtons[i].gameObject.AddComponent<HorizontalSwipeCatcher>();
			swiper.swipeEvent			+=	SwipeEventHandler;
			
			slotButtons[i].SetSwipeCatcher(swiper);
			
		}
		
		// The template button is hidden after it has been cloned, because only the clones are
		// displayed.
		initButton.SetActive(false);
		#endregion
		
		// The container also catches swipes that start outside any button.
		swiper									=	_buttonsContainer.AddComponent<HorizontalSwipeCatcher>();
		swiper.swipeEvent						+=	SwipeEventHandler;
		
		#region build page selection buttons
		currentPage								= 0;
		// For example, 20 slots with 8 per page give ceil(2.5) = 3 pages.
		totalPages 								= Mathf.CeilToInt((float)MainScript.gameData.slotList.Count / (float)inPage);
		
		pageMarks 								= new PageMarkScript[totalPages];
		
		pageMarks[0] 							= transform.Find("PageButtons/PageMark_0").gameObject.GetComponent<PageMarkScript>();
		pageMarks[0].Init(0, new PageMarkScript.ClickPageMarkHandler(p => PageButtonClick(p)));
		
		for (int i=1; i<totalPages; i++) {
			// Each new mark is cloned under the same parent and placed 0.3 to the right of the
			// previous one.
			GameObject newMark					= GOUtils.CloneGameObject(pageMarks[i-1].gameObject, 0, 0, 0, true);
			
			newMark.transform.parent			= pageMarks[i-1].transform.parent;
			
			GOUtils.CloneLocalPos(newMark, pageMarks[i-1].gameObject, 0.3f, 0, 0);
			
			newMark.name						= "pageMark_" + i;
			pageMarks[i] 						= newMark.GetComponent<PageMarkScript>();
			pageMarks[i].Init(i, new PageMarkScript.ClickPageMarkHandler(p => PageButtonClick(p)));
		}
		
		// Centres the row of marks, which is 0.3 * totalPages wide, in the gap between the masks.
		GOUtils.SetGlobalPosTo(transform.Find("PageButtons").gameObject, leftMaskX + (rightMaskX - leftMaskX - 0.3f * totalPages) * 0.5f + 0.21f, 0, 0, ModifyConstants.X);
		#endregion
		
		// The list is sorted before the first page is drawn, because the page contents come from
		// list order.
		MainScript.gameData.SortSlotList();
		DisplayCurrentPage();

		Debug.Log("total slots: " + MainScript.gameData.slotList.Count + ", totalPAges: " +totalPages);
		
		UpdateCollectAllBonusesState();
		
		ServerConnector.instance.ServerReply		+=	ServerEventHandler;
		
		GOUtils.SetSortingLayer(BackgroundScript.instance.transform, "MostBottom");
		
		_animateDistance				=	containerCollider.size.x;
		
		PopupManager.instance.PopupStatusEvent		+=	PopupsStatusHandler;
		
		// The file holds two Int32 values: the user level that triggers the rate prompt, and the
		// step used to set the next trigger. It is first created with the current level + 3 and a
		// step of 3.
		String	rateFile	=	Application.persistentDataPath + "/ratelog";
		
		Debug.Log("RateFile: " + rateFile);
		
		FileStream		writeStream;
		BinaryWriter	writer;
		
		if (!File.Exists(rateFile)) {
			writeStream	=	File.OpenWrite(rateFile);
			writer		=	new BinaryWriter(writeStream);
			writer.Write(MainScript.gameData.user.level.id + 3);
			writer.Write(3);
			writer.Close();
			Debug.Log("Create ratefile: trigger = " + (MainScript.gameData.user.level.id + 3) + ", delta: 3");
		}
		
		// The prompt is checked only when AppInitializer.slotPlayed is set.
		if (AppInitializer.slotPlayed) {
			
			FileStream		readStream	=	File.OpenRead(rateFile);
			BinaryReader	reader		=	new BinaryReader(readStream);
			int				trigger		=	reader.ReadInt32();
			int				delta		=	reader.ReadInt32();
			reader.Close();
			
			Debug.Log("Read ratefile: trigger = " + trigger + ", delta: " + delta);
			Debug.Log("Current level of user: " + MainScript.gameData.user.level.id);
			
			// Once the level reaches the trigger, the popup is shown and the step grows from 3 to
			// 7 to 15 to 100. For example, if the file is created at level 10, the prompt comes at
			// level 13, then at 13+7 = 20, then 15 levels later. After that the step of 100 fails
			// the check of < 16, so the prompt is shown at most three times for this file.
			if (trigger <= MainScript.gameData.user.level.id && delta < 16) {
				PopupManager.instance.AddPopup(new RateUsPopupData());
				
				writeStream	=	File.OpenWrite(rateFile);
				writer		=	new BinaryWriter(writeStream);
				
				if (delta == 3) {
					delta = 7;
				} else if (delta == 7) {
					delta = 15;
				} else if (delta == 15) {
					delta = 100;
				}
				
				writer.Write(MainScript.gameData.user.level.id + delta);
				writer.Write(delta);
				writer.Close();
				
				Debug.Log("Saving trigger: " + (MainScript.gameData.user.level.id + delta) + ", delta: " + delta);
			}
		}
	}

	/// <summary>
	/// Handles three cases: the settings popup closing, a slot-unlocked popup opening, and the
	/// gifts popup opening or closing.
	/// </summary>
	void	PopupsStatusHandler(PopupData popupData, bool openStatus) {
		
		if (!openStatus && popupData.type.Equals("SettingsPopup")) {
			
			if (_musicStartedMuted && !SoundManager.Instance.muteAllSound) {
				SoundManager.Instance.playMusic("lobbyMusic");
				_musicStartedMuted	=	false;
			}
		
		} else if (openStatus && popupData.type.Equals("SlotUnlockedPopup")) {
			
			SlotUnlockedPopupData	data	=	popupData as SlotUnlockedPopupData;
			
			// Unlocking a slot can change the sort order, so the list is sorted again and the page
			// holding that slot is found. For example, index 13 with 8 per page is page 1. If the
			// id is not found, newIndex ends at slotList.Count.
			MainScript.gameData.SortSlotList();
			
			int						newIndex	=	0;
			
			List<SlotDescriptionData>	slotList	=	MainScript.gameData.slotList;
			
			for (newIndex = 0; newIndex < slotList.Count; newIndex++) {
				if (slotList[newIndex].id == data.openCommand.slotId) {
					break;
				}
			}
			
			int						newPage		=	Mathf.FloorToInt(newIndex / inPage);
			
			if (newPage != currentPage) {
				// Passing byUser = false records the page change as automatic in the tracking
				// event.
				PageButtonClick(newPage, false);
			} else {
				Debug.Log("Call display current");
				DisplayCurrentPage();
			}
			
		} else if (popupData.type.Equals("FriendsGiftsPopup")) {
			
			// Gift polling and bonus refreshes are paused while the gifts popup is open.
			if (openStatus) {
				StopPeriodicalCoroutines();
			} else {
				StartPeriodicalCoroutines();
			}
			
		}
	}

	/// <summary>
	/// A swipeValue of 0 is a tap, and it is passed to the slot button with its hold time. A
	/// negative value moves to the next page and a positive one to the previous page, and nothing
	/// happens at either end of the page range.
	/// </summary>
	private void SwipeEventHandler(HorizontalSwipeCatcher swiper) {
		
		if (_animationInProgress) {
			return;
		}
		
		if (swiper.swipeValue == 0) {
			LobbyElementNormalScript		slotButton	=	swiper.GetComponent<LobbyElementNormalScript>();
			
			if (slotButton != null) {
				slotButton.ProcessButtonClick(swiper.HoldSeconds);
			}
		} else {
			if (swiper.swipeValue < 0) {
				if (currentPage < totalPages - 1) {
					_pageChanger	=	1;
					AnimatedChangePageTo();
				}
			} else if (currentPage > 0) {
				_pageChanger	=	-1;
				AnimatedChangePageTo();
			}
		}
	}
	
	/// <summary>
	/// Tracks the change as old page to currentPage + _pageChanger, locks further changes, then
	/// starts the hide tween.
	/// </summary>
	private void AnimatedChangePageTo(bool byUser = true) {
		
		string dir_id		= (_pageChanger > 0 ? "right" : "left");
		
		TrackersModel.Instance.DoSimpleTrack("lobby:slide:page",new Hashtable() {{"way",(byUser ? 1 : 0)},{"direction",dir_id},{"old",currentPage},{"new",currentPage + _pageChanger}}, "lobby");
		
		_animationInProgress	=	true;
		
		AnimateChangePageHide();
	}
	
	/// <summary>
	/// For a forward change, the value goes from 1 to 0 over [origin - d, origin], so the page
	/// slides left out of view. For a backward change, it goes from 0 to 1 over [origin, origin +
	/// d], so the page slides right.
	/// </summary>
	private void AnimateChangePageHide() {
		_increaseAlpha		=	false;
		
		float	targetValue	=	0;
		
		if (_pageChanger < 0) {
			_tweenValue		=	0;
			targetValue		=	1;
			_minButtonsX	= _originButtonsX;
		} else {
			_tweenValue		=	1;
			targetValue		=	0;
			_minButtonsX	= _originButtonsX - _animateDistance;
		}
		
		HOTween.To(this, _animateDuration, new TweenParms().NewProp("tweenValue", targetValue).OnComplete(AnimatePageHided));
	}
	
	private void UpdateTweenValue() {
		GOUtils.SetGlobalPosTo(_buttonsContainer, _minButtonsX + _tweenValue * _animateDistance, 0, 0, ModifyConstants.X);
	}
	
	private void AnimatePageHided() {
		AnimateChangePageShow();
	}
	
	/// <summary>
	/// The page content is swapped while it is off screen. The container is then placed on the
	/// opposite side and slides back to _originButtonsX. For a forward change, min = origin and the
	/// value goes from 1 to 0, so x moves from origin + d to origin.
	/// </summary>
	private void AnimateChangePageShow() {
		ChangePageTo(currentPage + _pageChanger);
		
		_increaseAlpha		=	true;
		
		float	targetValue	=	0;
		
		if (_pageChanger < 0) {
			_tweenValue		=	0;
			targetValue		=	1;
			_minButtonsX	=	_originButtonsX - _animateDistance;
		} else {
			_tweenValue		=	1;
			targetValue		=	0;
			_minButtonsX	=	_originButtonsX;
		}
		
		// Moves the container to its start position at once, before the tween's first update.
		UpdateTweenValue();
		
		HOTween.To(this, _animateDuration, new TweenParms().NewProp("tweenValue", targetValue).OnComplete(AnimatePageShowed));
	}
	
	/// <summary>
	/// The show tween has finished, so swipes and page clicks are accepted again.
	/// </summary>
	private void AnimatePageShowed() {
		_animationInProgress	=	false;
	}

	void OnEnable() {
		StartPeriodicalCoroutines();
		// Back from a disable, the handlers OnDisable removed are added again; the first time
		// InitScreen adds them.
		if (_initiated) {
			ServerConnector.instance.ServerReply		+=	ServerEventHandler;
			PopupManager.instance.PopupStatusEvent		+=	PopupsStatusHandler;
		}
	}
	
	/// <summary>
	/// Asks the friends manager for gifts after each interval, as long as a ServerConnector
	/// instance exists.
	/// </summary>
	IEnumerator	RequestGiftsCoroutine(float requestIntervalSeconds) {
		while(true) {
			
			yield return new WaitForSeconds(requestIntervalSeconds);
			
			if (ServerConnector.instance != null) {
				pMainScript.friendsManager.RequestGifts(true);
			}
			
			yield return null;
			
		}
	}
	
	/// <summary>
	/// Every interval, refreshes each pooled button's bonus display, hidden buttons included, and
	/// re-evaluates the collect-all button.
	/// </summary>
	IEnumerator CheckBonusCoroutine(float checkIntervalInSeconds) {
		while(true) {
			
			yield return new WaitForSeconds(checkIntervalInSeconds);
			
			if (MainScript.instance != null && MainScript.gameData != null && MainScript.gameData.slotList != null) {
				
				foreach(LobbyElementNormalScript slotButton in slotButtons) {
					slotButton.UpdateBonusDisplay();
				}
				
				UpdateCollectAllBonusesState();
			}
			
			yield return null;
		}
	}

	/// <summary>
	/// The coroutines are started by name so that StopCoroutine with the same names can stop them;
	/// these run at 1 second and 5 second intervals.
	/// </summary>
	private	void	StartPeriodicalCoroutines() {
		StartCoroutine("CheckBonusCoroutine", 1.0f);
		StartCoroutine("RequestGiftsCoroutine", 5.0f);
	}

	private	void	StopPeriodicalCoroutines() {
		StopCoroutine("CheckBonusCoroutine");
		StopCoroutine("RequestGiftsCoroutine");
	}

	/// <summary>
	/// Handlers are removed only while AppStarter.instance still exists; OnEnable adds them again.
	/// </summary>
	void OnDisable() {

		StopPeriodicalCoroutines();
		
		if (AppStarter.instance != null) {
			
			ServerConnector.instance.ServerReply			-=	ServerEventHandler;
			PopupManager.instance.PopupStatusEvent			-=	PopupsStatusHandler;
			
		}
		
	}
	
	/// <summary>
	/// If any slot passes the collect test, the collect-all button replaces the social buttons and
	/// the method returns early. Otherwise the social buttons are shown and the gift badge is
	/// refreshed.
	/// </summary>
	private void UpdateCollectAllBonusesState() {
		
		int				 	currentSeconds					=	MainScript.GetCurrentSeconds();
		
		foreach (SlotDescriptionData slotData in MainScript.gameData.slotList) {
			if (!slotData.opened || !slotData.hasMobileResources || !GlobalResScript.instance.HasSlotInCache(slotData.id) || !slotData.BonusReady(currentSeconds)) {
				continue;
			}
			
			_collectAllButton.gameObject.SetActive(true);
			_socialButtons.SetActive(false);
			return;
			
		}
		
		_collectAllButton.gameObject.SetActive(false);
		_socialButtons.SetActive(true);
		
		UpdateAvailableGifts();
	}

	/// <summary>
	/// For a slot bonus reply, "opened" is added to each slot hash before it is read into a single
	/// reused SlotDescriptionData. Only bonusAmount and nextBonusTime are copied into the matching
	/// slot in the list.
	/// </summary>
	void	ServerEventHandler(ServerResponse responseInstance) {
		
		if (responseInstance is SlotBonusResponse) {
			
			SlotBonusResponse			response				=	responseInstance as SlotBonusResponse;
			
			SlotDescriptionData			slotChangedData;
			
			slotChangedData											=	new SlotDescriptionData();
			List<int>					updatedSlotIds				=	new List<int>();
			
			foreach (Hashtable slotResults in response.updatedOpenedSlotsData) {
				
				slotResults.Add("opened", true);
				
				slotChangedData.ReadFromHash(slotResults);
				
				updatedSlotIds.Add(slotChangedData.id);
				
				foreach (SlotDescriptionData slotData in MainScript.gameData.slotList) {
					if (slotData.id != slotChangedData.id) {
						continue;
					}
					
					slotData.bonusAmount						= slotChangedData.bonusAmount;
					slotData.nextBonusTime						= slotChangedData.nextBonusTime;
					
					break;
				}
			}
			
			// Buttons whose slot was in the reply also play the coin animation, and every button
			// refreshes its bonus display.
			foreach(LobbyElementNormalScript slotButton in slotButtons) {
				if (updatedSlotIds.IndexOf(slotButton.slotData.id) > -1) {
					slotButton.ShowCoinsAnimations();
				}
				slotButton.UpdateBonusDisplay();
			}
			
			UpdateCollectAllBonusesState();
			
			MainScript.gameData.user.DispatchUpdateData(UserDataUpdateType.COINS);
			
		}
	}
	
	/// <summary>
	/// Fills the pool from index currentPage * inPage. For example, page 2 with 8 per page and 20
	/// slots shows slots 16 to 19 in buttons 0 to 3 and hides buttons 4 to 7.
	/// </summary>
	void	DisplayCurrentPage () {
		pageMarks[currentPage].Select();
		List<SlotDescriptionData>	slotList	=	MainScript.gameData.slotList;
		
		int							count		=	Mathf.Min(currentPage * inPage + inPage, slotList.Count);
		int							j			=	0;
		
		for (int i = currentPage * inPage; i < count; i++) {
			slotButtons[j].gameObject.SetActive(true);
			
			slotButtons[j].DisplaySlot(slotList[i]);
			
			j++;
		}
		
		for (int i = j; i < inPage; i++) {
			slotButtons[i].gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// The offset can be larger than one page when a distant mark is clicked. Clicks during an
	/// animation, or on the current page, are ignored.
	/// </summary>
	void PageButtonClick(int targetPageIndex, bool byUser = true) {
		
		if (_animationInProgress) {
			return;
		}
		
		_pageChanger		=	targetPageIndex - currentPage;
		
		if (_pageChanger == 0)
			return;
		
		AnimatedChangePageTo(byUser);
	}
	
	/// <summary>
	/// Deselects the old mark before the index changes, and caps the new index at the last page.
	/// </summary>
	void ChangePageTo(int newPageIndex) {
		pageMarks[currentPage].Deselect();
		
		currentPage = newPageIndex;
		
		if (currentPage >= pageMarks.Length) {
			currentPage = pageMarks.Length-1;
		}
		
		DisplayCurrentPage();
	}
	
	/// <summary>
	/// Clones the template at the given x and y, keeps its z and parent, and puts the clone on the
	/// lobby sorting layer.
	/// </summary>
	LobbyElementNormalScript CreateSlotButton(GameObject originalObject, float x, float y) {
		
		LobbyElementNormalScript		script			= GOUtils.CloneGameObject(originalObject, x, y, originalObject.transform.position.z, false).GetComponent<LobbyElementNormalScript>();
		
		script.InitSlotButton();
		script.transform.parent	= originalObject.transform.parent;
		
		script.SetSortingLayer("LobbyLayer");
		
		return script;
	}

	private	static	bool	trackerSent	=	false;

}
