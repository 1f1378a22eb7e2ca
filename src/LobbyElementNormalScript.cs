/*
 * Shows one slot tile in the lobby. DisplaySlot binds a slot description and subscribes to its
 * update event, and each update redraws the title, lock, level, bonus badge, availability notice
 * and the embedded download panel. A tap collects a ready bonus, starts the slot, or begins its
 * download, depending on whether the slot is opened, has mobile resources and is cached. The icon
 * is loaded into a texture kept per tile. Until the icon is cached, the tile shows the title text
 * and listens for the icon-loaded event. InitSlotButton must run before DisplaySlot.
 */
using UnityEngine;
using System.Collections;

public class LobbyElementNormalScript : AdvancedMonoBehaviour, Localization.ILocalized
{
	private const string AVAILABLE_ON_WEB        = "LOBBY_SLOT_AVAILABLE_ON_WEB";
	private const string AVAILABLE_ON_UPDATE     = "LOBBY_SLOT_AVAILABLE_ON_UPDATE";

	GameObject _bonusInfo;
	Transform _noBonusMark;
	tk2dTextMesh _bonusAmount;
	tk2dTextMesh _slotTitle;
	SpriteRenderer _iconSpriteRenderer;
	Sprite _defaultSprite;
	tk2dTextMesh _availableMark;
	GameObject _lockMark;
	public SlotDescriptionData slotData;
	private tk2dUIItem _interactiveItem;
	LoaderProgressScript _loadFromWebProgress;
	Texture2D _customTexture;

    GameObject _slotLevel;
    ScalingTextMeshRealy _slotLevelText;

	tk2dUIItem _collectBonusBtn;
	HorizontalSwipeCatcher _swipeCatcher;

    /// <summary>
    /// These colours tint the icon sprite: white leaves it unchanged, while the grey for closed
    /// slots darkens each colour channel to 45 percent.
    /// </summary>
    static Color OPENED_COLOR_EFFECT = new Color(1f, 1f, 1f, 1f);
	static Color CLOSED_COLOR_EFFECT = new Color(0.45f, 0.45f, 0.45f, 1f);
   
	// Метод инициализирует объекты окна
	public void InitSlotButton()
	{
		Localization.LocalizeManager.instance.AddObject (this);
		_bonusInfo = transform.Find("BonusInfo").gameObject;
		_collectBonusBtn = _bonusInfo.gameObject.GetComponentInChildren<tk2dUIItem>();
		_noBonusMark = transform.Find("NoBonusMark");
		_bonusAmount = _bonusInfo.GetComponentInChildren<tk2dTextMesh>();
		_slotTitle = transform.Find("SlotTitle").GetComponent<tk2dTextMesh>();
		_iconSpriteRenderer = transform.Find("IconSprite").GetComponent<SpriteRenderer>();
		_defaultSprite = _iconSpriteRenderer.sprite;
		// This one texture per tile is refilled by each icon load and wrapped in a new sprite in
		// SwapSprites.
		_customTexture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
		_lockMark = transform.Find("Lock").gameObject;
		_availableMark = transform.Find("NotAvailable").GetComponent<tk2dTextMesh>();
		_interactiveItem = gameObject.GetComponent<tk2dUIItem>();
		_loadFromWebProgress = transform.Find ("LoaderProgress").GetComponent<LoaderProgressScript> ();
		// Initialized here so that the panel's components exist before UpdateDescHandler calls
		// StopWatchSlot and SetWatchSlot on it.
		_loadFromWebProgress.InitLoaderProgress ();
        
        _slotLevel = transform.Find("SlotLevel").gameObject;
        _slotLevelText = _slotLevel.transform.FindChild("level").gameObject.GetComponent<ScalingTextMeshRealy>();
    }

	public void RefreshContent()
	{
		if (slotData != null) 
		{
			// availableAfterUpdate picks which notice is shown, and maxChars is raised to the text
			// length so the whole localized string fits.
			_availableMark.text = Localization.LocalizeManager.instance.GetString(slotData.availableAfterUpdate ? AVAILABLE_ON_UPDATE : AVAILABLE_ON_WEB);
			_availableMark.maxChars = _availableMark.text.Length;
		}
	}

	public void SetSwipeCatcher(HorizontalSwipeCatcher catcherInstance)
	{
		_swipeCatcher = catcherInstance;
		_collectBonusBtn.OnDown += _swipeCatcher.OnMouseDown;
		_collectBonusBtn.OnUp += _swipeCatcher.OnMouseUp;
		// The loader panel's button gets the same swipe forwarding.
		_loadFromWebProgress.SetSwipeCatcher(catcherInstance);
	}

	public void ProcessButtonClick(float holdSeconds = 0f) {
		Debug.Log("process click in element: " + holdSeconds);
		// A slot whose mobile resource version is "dev" can be enabled locally by holding for more
		// than five seconds. It is marked as having resources and dispatches an update, which
		// redraws the tile.
		if (slotData.mobileResourceVersion.Equals("dev") && holdSeconds > 5f) {
			slotData.hasMobileResources = true;
			slotData.availableAfterUpdate = false;
			slotData.DispatchUpdate();
			return;
		}
		bool hasSlot = GlobalResScript.instance.HasSlotInCache(slotData.id);
		// A tap does nothing unless the slot is opened, has mobile resources and is not waiting
		// for an app update.
		if (slotData.opened && slotData.hasMobileResources && !slotData.availableAfterUpdate) {
			if (hasSlot) {
				// A ready bonus is collected instead of starting the slot; the server call takes a
				// list, which here holds a single id.
				if (slotData.BonusReady(0))	{
                    ArrayList slotIds = new ArrayList();
                    slotIds.Add(slotData.id);
					ServerConnector.instance.CollectSlotBonus (slotIds);
					SoundManager.Instance.playSfx ("slotsBonusCollect");
				} else	{
					MainScript.instance.StartPlaySlot(slotData);
				}
			} else {
				// A download starts only when the slot has no progress data, meaning it is neither
				// loading nor queued; otherwise the watcher already shows it.
				bool needLoadSlot = GlobalResScript.instance.GetSlotProgressData(slotData.id) == null;
				if (needLoadSlot)
				{
					_loadFromWebProgress.ProcessClick();
				}
			}
		}
	}

	public void DisplaySlot(SlotDescriptionData slotDesc)
	{
		// Resetting to the default icon first keeps a reused tile from showing the previous slot's
		// icon while the new one loads.
		_iconSpriteRenderer.sprite = _defaultSprite;
		if (slotData != null) {
			// Detaching from the old description and the icon event stops the previous slot from
			// redrawing this tile.
			slotData.updateEvent -= UpdateDescHandler;
			UnsubscribeFromUpdateIcon();
		}

		slotData = slotDesc;
		// The tile is drawn once immediately and then again on every update event.
		UpdateDescHandler(slotDesc);
		slotData.updateEvent += UpdateDescHandler;
	}

	private void UpdateDescHandler(SlotDescriptionData desc) {
		// Events from any description other than the bound one are ignored.
		if (desc == slotData)
		{
			RefreshContent();
			TryToSetIconSprite ();
			_slotTitle.text = slotData.name;
			_bonusInfo.SetActive(false);
			_availableMark.gameObject.SetActive (false);
			bool hasSlot = GlobalResScript.instance.IsSlotDownloaded(slotData.id);
			// Taps on the tile stay disabled until the slot is opened, has resources and is
			// downloaded.
			_interactiveItem.enabled = slotData.opened && slotData.hasMobileResources && hasSlot;
			_lockMark.SetActive(!slotData.opened);
			_noBonusMark.gameObject.SetActive (false);

			// The level and bonus badge appear only for a playable slot: opened, with resources,
			// downloaded and not waiting for an update.
			if (slotData.opened && slotData.hasMobileResources && hasSlot && !slotData.availableAfterUpdate) 
			{
                _slotLevel.SetActive(true);
                _slotLevelText.SetScaledText(slotData.level.ToString());
				if (slotData.BonusReady(0))
				{
					_bonusInfo.SetActive(true);
					_bonusAmount.text = slotData.bonusAmount.ToString();
				}
				else 
				{
					_bonusInfo.SetActive(false);
					_noBonusMark.gameObject.SetActive(true);
				}
			}
            else
            {
                _slotLevel.SetActive(false);
            }

			if (slotData.opened) 
			{
				// An opened slot that lacks mobile resources or is waiting for an update shows the
				// notice, with its text chosen in RefreshContent.
				if (!slotData.hasMobileResources || slotData.availableAfterUpdate)
				{
					_availableMark.gameObject.SetActive(true);
				}
			}
			
			// Any earlier watcher is stopped first, so repeated redraws don't leave several
			// progress coroutines running.
			_loadFromWebProgress.GetComponent<LoaderProgressScript> ().StopWatchSlot ();
			// An opened slot that has resources, is not yet downloaded and is not waiting for an
			// update shows the loader panel in place of the notice. SetWatchSlot then shows either
			// progress or the download button.
			if (slotData.opened && slotData.hasMobileResources && !hasSlot && !slotData.availableAfterUpdate) {
				_loadFromWebProgress.gameObject.SetActive (true);
				_availableMark.gameObject.SetActive (false);
				_loadFromWebProgress.GetComponent<LoaderProgressScript> ().SetWatchSlot (slotData.id);
			} else {
				_loadFromWebProgress.gameObject.SetActive (false);
			}
		}
	}

	private void UnsubscribeFromUpdateIcon() {
		GlobalResScript.instance.iconRes.iconLoadedEvent -= SlotIconLoadedHandler;
	}

	private void SlotIconLoadedHandler(SlotIconsData iconsData) {
		// All tiles share the event, so each handler compares ids. Once its icon is cached, the
		// tile loads it, swaps it in, hides the title and unsubscribes.
		if (slotData.id == iconsData.id)
		{
			if (iconsData.iconInCache) {
				Debug.Log("Icon loaded handler: "+iconsData.id+", receiver "+slotData.id);
				GlobalResScript.instance.iconRes.LoadIconToTexture(_customTexture, slotData.id);
				SwapSprites();
				_slotTitle.gameObject.SetActive(false);
				UnsubscribeFromUpdateIcon();
			}

		}
	}

	public void UpdateBonusDisplay()
	{
		if (slotData != null)
		{
			// Only the bonus badge is refreshed; a slot that fails these checks leaves the tile
			// unchanged.
			if (slotData.opened && slotData.hasMobileResources && GlobalResScript.instance.HasSlotInCache(slotData.id))
			{
				_noBonusMark.gameObject.SetActive (false);
				if (slotData.BonusReady(0))
				{
					_bonusInfo.SetActive(true);
					_bonusAmount.text = slotData.bonusAmount.ToString();
				}
				else 
				{
					_bonusInfo.SetActive(false);
					_noBonusMark.gameObject.SetActive(true);
				}
			}
		}
	}

	private void SwapSprites() {
		// The sprite covers the whole texture and has a centred pivot.
		_iconSpriteRenderer.sprite = 
				Sprite.Create(_customTexture,
		              		new Rect(0f, 0f, _customTexture.width, _customTexture.height), 
		              		new Vector2(0.5f, 0.5f));
		_iconSpriteRenderer.gameObject.SetActive (true);
		_iconSpriteRenderer.color = slotData.opened ? OPENED_COLOR_EFFECT : CLOSED_COLOR_EFFECT;
	}

	public void TryToSetIconSprite()
	{

		// Returns whether the icon could be loaded now; when it couldn't, the tile waits for the
		// icon-loaded event.
		bool hasLoadedIcon = GlobalResScript.instance.iconRes.LoadIconToTexture(_customTexture, slotData.id);
		if (hasLoadedIcon)
		{
			SwapSprites();
			_slotTitle.gameObject.SetActive(false);
		}
		else {
			// Removed first, so repeated updates before the icon is cached keep one subscription.
			UnsubscribeFromUpdateIcon();
			GlobalResScript.instance.iconRes.iconLoadedEvent += SlotIconLoadedHandler;
			HideIconImage();
		}
	}

	public void HideIconImage() {
		_iconSpriteRenderer.gameObject.SetActive(false);
		_slotTitle.gameObject.SetActive(true);
	}

	public void ShowCoinsAnimations(){
		// Coins fly from where the bonus amount is shown toward the balance text in the top panel.
		CoinsParticleController.Instance.animateCoinsToTargets(_bonusAmount.transform.position, ParticleTargetsConstant.TOP_PANEL_BALANCE_TEXT,0.05f,CoinsParticleAnimationsType.SIMPLE_BEZIER_CURVE,20);
	}

	override protected void OnDestroy() {
		if (slotData != null) {
			slotData.updateEvent -= UpdateDescHandler;
		}

		if (AppStarter.instance != null) {
			UnsubscribeFromUpdateIcon();
		}
		if (_swipeCatcher != null) {
			_collectBonusBtn.OnDown -= _swipeCatcher.OnMouseDown;
			_collectBonusBtn.OnUp -= _swipeCatcher.OnMouseUp;
			_swipeCatcher = null;
		}
		if (Localization.LocalizeManager.instance != null) {
			Localization.LocalizeManager.instance.RemoveObject(this);
		}
		slotData = null;
		_bonusInfo = null;
		_bonusInfo = null;
		_slotTitle = null;
		base.OnDestroy ();
	}
}
