/*
 * Shows popups one at a time from a single persistent manager object, queuing any that arrive
 * while one is already shown. The manager's own active state is the "open" flag. AddPopup either
 * displays at once or enqueues, and DisplayImmediate builds the popup from a cached prefab. When a
 * popup closes, PopupClosedHandler destroys it and shows the next queued one. When the queue is
 * empty, it fires NoMorePopupsEvent once and hides the manager again. PopupStatusEvent reports
 * each popup opening and closing.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Popups.Data;
using Popups.Windows;

public class PopupManager : AdvancedMonoBehaviour {
	
	private GameObject _interactiveBlocker;
	private tk2dBaseSprite _solidBackgroundSprite;
	private tk2dUIItem _closeButton;
	private GameObject _contentContainer;
	private tk2dTextMesh _defaultTitle;
	private tk2dBaseSprite _shadowSprite;

	private Queue<PopupData> _popupQueue;
	private Dictionary<string, GameObject> _popupPrefabsCache;

	private BasePopup _currentPopup;

	public static PopupManager instance;

	/// <summary>
	/// Setup runs through RequestInitialization in the base class, which ends up calling
	/// InitInstance below.
	/// </summary>
	void Awake() {
		RequestInitialization();
	}

	/// <summary>
	/// Looks up child objects by fixed path and hooks clicks on the blocker and the close button.
	/// It then publishes the static instance and hides itself, so the first AddPopup call goes
	/// straight to DisplayImmediate.
	/// </summary>
	protected override void InitInstance() {
		base.InitInstance();

		_popupQueue = new Queue<PopupData>();
		_popupPrefabsCache = new Dictionary<string, GameObject>();

		_defaultTitle = transform.Find("TitleText").GetComponent<tk2dTextMesh>();

		_contentContainer = transform.Find("ContentContainer").gameObject;

		_interactiveBlocker = transform.Find("InteractiveBlocker").gameObject;
		_interactiveBlocker.AddComponent<ColliderMessageTranslator>().colliderEvent += GlobalClickHandler;

		_closeButton = transform.Find("CloseButton").gameObject.GetComponent<tk2dUIItem>();
		_closeButton.OnClickUIItem += ClickHandler;

		_solidBackgroundSprite = transform.Find("SolidBackground/Sprite").gameObject.GetComponent<tk2dBaseSprite>();
		_shadowSprite = transform.Find("SolidBackground/ShadowSprite").gameObject.GetComponent<tk2dBaseSprite>();

		instance = this;

		// Moves the manager to the world origin on X and Y only, keeping its Z depth.
		gameObject.SetGlobalPosTo(0, 0, 0, ModifyConstants.XY);
		ForceClose();
		DontDestroyOnLoad (gameObject);
		Debug.Log("Popup manager READY");
	}

	/// <summary>
	/// Checks the popup on screen first, then every queued one, matching by type string.
	/// </summary>
	public bool HasPopupInQuery(string popupType) {
		if (_currentPopup != null && _currentPopup.popupData.type.Equals(popupType)) {
			return true;
		}
		foreach (var popupData in _popupQueue) {
			if (popupData.type.Equals(popupType)) {
				return true;
			}
		}
		return false;
	}

	public void AddPopup(PopupData popupData) {
		if (currentlyOpened) {
			_popupQueue.Enqueue(popupData);
		} else {
			DisplayImmediate(popupData);
		}
	}

	/// <summary>
	/// Exactly one of the solid background and the shadow is active at any time.
	/// </summary>
	private void SetSolidBackgroundStatus(bool enabled) {
		_solidBackgroundSprite.gameObject.SetActive(enabled);
		_shadowSprite.gameObject.SetActive(!enabled);
	}

	/// <summary>
	/// Activates the manager first, so that currentlyOpened is true and any AddPopup calls made
	/// during setup go to the queue.
	/// </summary>
	private void DisplayImmediate(PopupData popupData) {
		ForceOpen();

		// Popups that need login are wrapped when no social gate is active. The wrapper's type
		// then selects which prefab loads below.
		if (popupData.needAuthorize && MainScript.instance.activeSocialGate == null) {
			popupData = new NeedSocialLoginPopupData(popupData);
		}

		SetSolidBackgroundStatus(popupData.useBg);
		_closeButton.gameObject.SetActive(popupData.useCloseButton);

		if (popupData.useTitle != null && popupData.useTitle != string.Empty) {
			_defaultTitle.gameObject.SetActive(true);
			_defaultTitle.text = popupData.useTitle;
		} else {
			_defaultTitle.gameObject.SetActive(false);
		}

		GameObject cachedPrefab = null;

		// Prefabs load once per type from "popups/<type>" in Resources and are reused afterwards.
		// A failed load is cached as null too.
		if (_popupPrefabsCache.ContainsKey(popupData.type)) {
			cachedPrefab = _popupPrefabsCache[popupData.type];
		} else {
			cachedPrefab = Resources.Load("popups/" + popupData.type) as GameObject;
			_popupPrefabsCache[popupData.type] = cachedPrefab;
		}

		// The clone is placed at X/Y 0,0, with its Z 0.01 lower than the blocker's, so it sits on
		// a separate depth layer from the blocker.
		_currentPopup = cachedPrefab.CloneGameObject(0, 0, _interactiveBlocker.transform.position.z - 0.01f).GetComponent<BasePopup>();
		_currentPopup.closedHandler = PopupClosedHandler;
		_currentPopup.useAutoClose = popupData.useAutoClose;
		_currentPopup.transform.parent = _contentContainer.transform;

		_currentPopup.InitPopupContent(popupData);

		// Listeners get the open notice only after InitPopupContent has run on the new popup.
		DispatchCurrentPopupStatusEvent(true);

		if (popupData.type == PopupTypes.USER_LEVEL_UP) {
			SoundManager.Instance.playSfx("popupUserLevelUpShow");
		} else if (popupData.type == PopupTypes.SLOT_LEVEL_UP) {
			SoundManager.Instance.playSfx("popupSlotLevelUpShow");
		} else if (SoundManager.Instance != null) {
			SoundManager.Instance.playSfx("popupDefaultShow");
		}

		_currentPopup.PopupCompletelyOpened();
	}

	private void DispatchCurrentPopupStatusEvent(bool status) {
		if (PopupStatusEvent != null) {
			PopupStatusEvent(_currentPopup.popupData, status);
		}
	}

	/// <summary>
	/// Sends the close notice before destroying the popup, so listeners can still read its
	/// popupData. The closedHandler is cleared so the destroyed popup cannot call back. Any
	/// exception during teardown is caught, and the queue still advances.
	/// </summary>
	private void PopupClosedHandler() {
		try {
			DispatchCurrentPopupStatusEvent(false);
			_currentPopup.closedHandler = null;
			_currentPopup.gameObject.SetActive(false);
			GameObject.DestroyImmediate(_currentPopup.gameObject, true);
			_currentPopup = null;
		} catch (Exception) {
		}

		if (_popupQueue.Count > 0) {
			DisplayImmediate(_popupQueue.Dequeue());
		} else {
			// NoMorePopupsEvent subscribers are one-shot. After the call, every handler is
			// removed, so each subscription fires for at most one empty queue.
			if (NoMorePopupsEvent != null) {
				NoMorePopupsEvent();
				if(NoMorePopupsEvent != null){
					foreach (NoMorePopupsHandler d in NoMorePopupsEvent.GetInvocationList()) {
						NoMorePopupsEvent -= d;
					}
				}
			}

			ForceClose();
		}
	}

	public delegate void NoMorePopupsHandler();
	public event NoMorePopupsHandler NoMorePopupsEvent;

	public delegate void PopupStatusEventHandler(PopupData popupData, bool openStatus);
	public event PopupStatusEventHandler PopupStatusEvent;

	private void ClickHandler(tk2dUIItem clickedItem) {
		if (clickedItem == _closeButton) {
			PopupClosedHandler();
		}
	}

	/// <summary>
	/// A mouse-up on the blocker behind the popup closes it only when the popup reports
	/// canAutoClose.
	/// </summary>
	private void GlobalClickHandler(MouseEvent type, ColliderMessageTranslator caller) {
		if (type == MouseEvent.MOUSE_UP && _currentPopup != null && _currentPopup.canAutoClose) {
			PopupClosedHandler();
		}
	}

	/// <summary>
	/// Clears the queue before closing the current popup. As a result, PopupClosedHandler finds the
	/// queue empty, fires NoMorePopupsEvent and hides the manager.
	/// </summary>
	public void RemoveAllPopups() {
		Debug.Log("Remove all popups. In queue: " + _popupQueue.Count);
		while (_popupQueue.Count > 0) {
			_popupQueue.Dequeue();
		}
		if(_currentPopup != null){
			Debug.Log("Closing current");
			PopupClosedHandler();
		}
	}

	public bool currentlyOpened {
		get {
			return gameObject.activeSelf;
		}
	}

	public void ForceOpen() {
		gameObject.SetActive(true);
	}

	public void ForceClose() {
		gameObject.SetActive(false);
	}

}
