/*
 * Slot-unlocked popup that mutes music while open and applies an open command to the stored slot
 * description. It shows the slot icon and sets the single action button to play, download or OK,
 * depending on the slot's resources. Each button path records which action was taken, and
 * OnDestroy reports that action with the slot name, restores music and releases the text helper
 * and icon subscription.
 */
using System.Collections.Generic;
using System.Collections;
using Localization;
using Popups.Data;
using UnityEngine;

namespace Popups.Windows
{
    public class SlotUnlockedPopup : BasePopup, IDynamicTextContainer
    {
        private const string DOWNLOAD_BUTTON_KEY = "SLOT_UNLOCKED_DOWNLOAD_BUTTON";
        private const string PLAY_NOW_BUTTON_KEY = "SLOT_UNLOCKED_PLAYNOW_BUTTON";
        private const string OK_BUTTON_KEY = "SLOT_UNLOCKED_OK_BUTTON";

        private DynamicTextHelper _dynTextManager;
        private tk2dUIItem _playButton;
        private SlotDescriptionData _slotData;
        private SpriteRenderer _iconSprite;
        private Texture2D _customIconTexture;

        /// <summary>
        /// Click flags read by OnDestroy to pick the tracked close action.
        /// </summary>
        private bool _playClick;
        private bool _downloadClick;
        private bool _okClick;


        public Dictionary<string, string> GetDynamicTextsDictionary()
        {
            Dictionary<string, string> textsDict = new Dictionary<string, string>();
            textsDict.Add(DOWNLOAD_BUTTON_KEY, "DOWNLOAD");
            textsDict.Add(PLAY_NOW_BUTTON_KEY, "PLAY NOW");
            textsDict.Add(OK_BUTTON_KEY, "OK");
            return textsDict;
        }

        public string GetDictionaryName()
        {
            return "NewSlotPopup";
        }

        public override void InitPopupContent(PopupData popupData)
        {
            // Music is muted before the base init and unmuted in OnDestroy, with a SoundManager
            // null check on both sides.
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.muteMusic = true;
            }

            base.InitPopupContent(popupData);

            _dynTextManager = new DynamicTextHelper();

            InitCustomCloseItem(transform.Find("CloseButton").GetComponent<tk2dUIItem>());

            _playButton = (transform.Find("PlayButton").GetComponent<tk2dUIItem>());

            SlotUnlockedPopupData unlockedData = popupData as SlotUnlockedPopupData;

            // The command's generated description copies open state, bonus amount, next bonus time
            // and level onto the slot object already held in game data. DispatchUpdate then
            // notifies that object's listeners.
            if (unlockedData.openCommand != null)
            {
                SlotDescriptionData newSlotDescription = unlockedData.openCommand.GenerateSlotDesctiption();
                SlotDescriptionData currentSlotDescription = MainScript.gameData.GetSlotDescription(unlockedData.openCommand.slotId);
                if (currentSlotDescription != null)
                {
                    currentSlotDescription.opened = true;
                    currentSlotDescription.bonusAmount = newSlotDescription.bonusAmount;
                    currentSlotDescription.nextBonusTime = newSlotDescription.nextBonusTime;
                    currentSlotDescription.level = newSlotDescription.level;
                    currentSlotDescription.DispatchUpdate();
                }
            }
            // _slotData is the same game-data object just updated. It is null when there is no
            // command or the slot id is unknown, and then the icon, tracking and play button
            // handler are all skipped.
            _slotData = unlockedData.openCommand != null ? MainScript.gameData.GetSlotDescription(unlockedData.openCommand.slotId) : null;
            if (_slotData != null)
            {
                TrackersModel.Instance.DoSimpleTrack("slot:new_available",  new Hashtable{{"slot",_slotData.name}},"lobby");
                
                _iconSprite = transform.Find("IconSprite").GetComponent<SpriteRenderer>();
                // The icon stays hidden until a texture has been applied, so no blank sprite shows
                // while it loads.
                _iconSprite.gameObject.SetActive(false);

                _customIconTexture = new Texture2D(0, 0, TextureFormat.ARGB32, false);

                bool iconLoaded = GlobalResScript.instance.iconRes.LoadIconToTexture(_customIconTexture, _slotData.id);
                if (!iconLoaded)
                {
                    GlobalResScript.instance.iconRes.iconLoadedEvent += IconLoadedHandler;
                }
                else
                {
                    ApplyCustomIconTexture();
                }

                tk2dTextMesh playButtonText = _playButton.GetComponentInChildren<tk2dTextMesh>();
                // Slots that have mobile resources and are not held back for an app update get
                // PLAY NOW when cached, or DOWNLOAD otherwise. Every other slot gets OK, which
                // only closes the popup.
                if (_slotData.hasMobileResources && !_slotData.availableAfterUpdate)
                {
                    if (GlobalResScript.instance.HasSlotInCache(_slotData.id))
                    {
                        _dynTextManager.SetTextContent(playButtonText, PLAY_NOW_BUTTON_KEY);
                        _playButton.OnClick += PlayButtonClick;
                    }
                    else
                    {
                        _dynTextManager.SetTextContent(playButtonText, DOWNLOAD_BUTTON_KEY);
                        _playButton.OnClick += LaunchLoadAndCloseHandler;
                    }
                }
                else
                {
                    _dynTextManager.SetTextContent(playButtonText, OK_BUTTON_KEY);
                    _playButton.OnClick += OkButtonClick;
                }
            }
        }

        private void IconLoadedHandler(SlotIconsData iconData)
        {
            // Unlike the immediate path, this handler unsubscribes itself once the matching cached
            // icon has been applied.
            if (iconData.id == _slotData.id && iconData.iconInCache)
            {
                GlobalResScript.instance.iconRes.LoadIconToTexture(_customIconTexture, _slotData.id);
                ApplyCustomIconTexture();
                GlobalResScript.instance.iconRes.iconLoadedEvent -= IconLoadedHandler;
            }
        }

        private void ApplyCustomIconTexture()
        {
            // The sprite covers the whole texture, with its pivot at the centre.
            _iconSprite.sprite = Sprite.Create(_customIconTexture, new Rect(0, 0, _customIconTexture.width, _customIconTexture.height), new Vector2(0.5f, 0.5f));
            _iconSprite.gameObject.SetActive(true);
        }

        private void OkButtonClick()
        {
            _okClick = true;
            CloseItemClickHandler();
        }

        private void PlayButtonClick()
        {
            if (_slotData != null)
            {
                _playClick = true;
                MainScript.instance.StartPlaySlot(_slotData);
            }
            CloseItemClickHandler();
        }

        private void LaunchLoadAndCloseHandler()
        {
            if (_slotData != null)
            {
                _downloadClick = true;
                GlobalResScript.instance.LoadSlotResourcesInBackground(_slotData.id);
                // DispatchUpdate after starting the background load lets this slot's listeners
                // react to the download that has begun.
                _slotData.DispatchUpdate();
            }
            CloseItemClickHandler();
        }

        protected override void OnDestroy()
        {
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.muteMusic = false;
            }
            GlobalResScript.instance.iconRes.iconLoadedEvent -= IconLoadedHandler;
            if (_playButton != null)
            {
                _playButton.OnClick -= PlayButtonClick;
            }
            // Tracking and helper cleanup need both the helper and the slot data, so a popup
            // without a slot sends no close event.
            if (_dynTextManager != null && _slotData != null)
            {
                string action = "close";
                // Action priority is ok_button, then play, then download; with none of those
                // clicked, the close is tracked as "close".
                if (_okClick)
                {
                    action = "ok_button";
                }
                else if (_playClick)
                {
                    action = "play";
                }
                else if (_downloadClick)
                {
                    action = "download";
                }
                TrackersModel.Instance.DoSimpleTrack("slot:new_available:close", new Hashtable { { "slot", _slotData.name }, { "action", action } }, "lobby");

                _dynTextManager.DestroyHelper();
            }
            base.OnDestroy();
        }
    }
}
