/*
 * Settings popup that shows social login or logout buttons for the active social gate, the
 * player's name, a sound switch, a language toggle and a rate-us button, and sends tracking events
 * for these actions. Button labels go through DynamicTextHelper, using the keys and default
 * English texts this class supplies as an IDynamicTextContainer. The player name may arrive later
 * through a UserInfo update event, so that subscription and the button handlers are removed in
 * OnDestroy.
 */
using System.Collections.Generic;
using System.Collections;
using Localization;
using SocialNetwork;
using Popups.Data;
using UnityEngine;

namespace Popups.Windows
{
	public class SettingsPopup : BasePopup, IDynamicTextContainer
	{
		/// <summary>
		/// Keys used with DynamicTextHelper; GetDynamicTextsDictionary maps each one to its default
		/// English text.
		/// </summary>
		private const string FB_CONNECT_KEY             = "FB_CONNECT_TITLE";
		private const string FB_LOGOUT_KEY              = "FB_LOGOUT_TITLE";
		private const string OK_LOGIN_KEY               = "OK_LOGIN_TITLE";
		private const string OK_LOGOUT_KEY               = "OK_LOGOUT_TITLE";
		private const string GUEST_PLAYER                 = "GUEST_PLAYER_TITLE";

		private DynamicTextHelper _dynTextManager;
		private tk2dUIItem _okLoginButton;
		private tk2dTextMesh _okTitle;
		private tk2dUIItem _fbLoginButton;
		private tk2dTextMesh _playerName;
		private tk2dTextMesh _fbTitle;
		private SwticherController _soundSwitcher;
		private tk2dUIItem _rateUsButton;

		private tk2dUIToggleButtonGroup _langButtons;
		private UserData.UserInfo _playerInfo;


		#region IDynamicTextContainer implementation


		/// <summary>
		/// A new dictionary is built on each call. Add throws on a repeated key, so every key
		/// constant must stay distinct.
		/// </summary>
		public Dictionary<string, string> GetDynamicTextsDictionary ()
		{
			Dictionary<string, string> textDict = new Dictionary<string, string> ();
			textDict.Add (FB_CONNECT_KEY, 	"CONNECT");
			textDict.Add (FB_LOGOUT_KEY, 	"LOGOUT");
			textDict.Add (OK_LOGIN_KEY,		"LOGIN");
			textDict.Add (OK_LOGOUT_KEY, 	"LOGOUT");
			textDict.Add (GUEST_PLAYER,		"You are playing as guest");
			return textDict;
		}

		public string GetDictionaryName ()
		{
			return "SettingsPopup";
		}
		#endregion

		public override void InitPopupContent(PopupData popupData)
		{
			base.InitPopupContent(popupData);
		    TrackersModel.Instance.DoSimpleTrack("settings:popup:open",null,"top_panel");

			// Создаем объект Localization.DynamicTextHelper, который будет следить за языком и подгружать нужные тексты
			_dynTextManager = new DynamicTextHelper ();

			InitCustomCloseItem (transform.Find ("CloseButton").GetComponent<tk2dUIItem> ());

			_fbLoginButton = transform.Find ("LoginButtons/LoginButtonFB").GetComponent<tk2dUIItem> ();
			_fbTitle = _fbLoginButton.gameObject.GetComponentInChildren<tk2dTextMesh> ();
			_fbLoginButton.OnClick += LoginFacebookClick;

			_okLoginButton = transform.Find ("LoginButtons/LoginButtonOK").GetComponent<tk2dUIItem> ();
			_okLoginButton.OnClick += LoginOKClick;
			_okTitle = _okLoginButton.gameObject.GetComponentInChildren<tk2dTextMesh> ();

			_playerName = transform.Find ("PlayerName").GetComponent<tk2dTextMesh> ();

			_soundSwitcher = transform.FindChild ("Swtichers/SoundSettingField/SwitcherComponent").GetComponent<SwticherController>();
			_soundSwitcher.SetCurrentStatus(SoundManager.Instance.muteAllSound);
			_soundSwitcher.CurrentStatusChangeAction =  muteAllSounds;
			
			_rateUsButton = transform.FindChild ("RateUs").GetComponent<tk2dUIItem>();
			_rateUsButton.OnClick += rateUsClickHandler;
			SNGateBase currentGate = MainScript.instance.activeSocialGate;
			// With a gate, the button for the connected network switches to its logout text, the
			// other button is hidden, and the remaining one moves to local x = 0. Any other gate
			// type leaves both buttons as they are.
			if (currentGate != null)
			{
			    if (currentGate is FacebookGate)
			    {
			        _dynTextManager.SetTextContent(_fbTitle, FB_LOGOUT_KEY);
			        _okLoginButton.gameObject.SetActive(false);
			        _fbLoginButton.gameObject.SetLocalPosTo(0f, 0f, 0f, ModifyConstants.X);
			    }
			    else if (currentGate is OKGate)
			    {
			        _dynTextManager.SetTextContent(_okTitle, OK_LOGOUT_KEY);
			        _fbLoginButton.gameObject.SetActive(false);
			        _okLoginButton.gameObject.SetLocalPosTo(0f, 0f, 0f, ModifyConstants.X);
			    }
			    // RequestPlayerData reads activeSocialGate, so it is called only in this non-null
			    // branch.
			    RequestPlayerData();
			}
			else
			{
			    // No gate means a guest: both buttons offer login and the name field shows the
			    // guest text.
			    _dynTextManager.SetTextContent(_fbTitle, FB_CONNECT_KEY);
			    _dynTextManager.SetTextContent(_okTitle, OK_LOGIN_KEY);
			    _dynTextManager.SetTextContent(_playerName, GUEST_PLAYER);
			}
            _langButtons = transform.Find("Language/LangToggleButtons").GetComponent<tk2dUIToggleButtonGroup>();
		    Debug.Log("Current Lang: " + LocalizeManager.instance.CurrentLang);
		    // Index 1 is chosen only for "ru"; any other language selects index 0.
		    if (  LocalizeManager.instance.CurrentLang== "ru")
		    {
		        _langButtons.SelectedIndex = 1;
		    }
		    else
		    {
		        _langButtons.SelectedIndex = 0;
		    }
            // Subscribing after SelectedIndex is set keeps the setup selection from reaching
            // ChangedLang as if the user had changed it.
            _langButtons.OnChange += ChangedLang;
		}

        /// <summary>
        /// The chosen language is found by the toggle GameObject's name. lang stays null when that
        /// language is already current or the name matches neither button, so change_language is
        /// tracked only for a real switch.
        /// </summary>
        private void ChangedLang(tk2dUIToggleButtonGroup _langGroup)
        {
            SoundManager.Instance.playSfx("click");
            string lang = null;
            if (_langButtons.SelectedToggleButton.gameObject.name == "LangToggleButtonEn")
            {
                if (LocalizeManager.instance.CurrentLang != "en")
                {
                    LocalizeManager.instance.ChangeLanguageTo("en");
                    lang = "en";
                }
            }
            else if (_langButtons.SelectedToggleButton.gameObject.name == "LangToggleButtonRu")
            {
                if (LocalizeManager.instance.CurrentLang != "ru")
                {
                    LocalizeManager.instance.ChangeLanguageTo("ru");
                    lang = "ru";
                }
            }
           
            if (lang != null)
            {
                TrackersModel.Instance.DoSimpleTrack("change_language",new Hashtable{{"lang",lang}},"settings");
            }
        }

		/// <summary>
		/// Enables or disables both login colliders at once, so neither button takes taps while
		/// disabled.
		/// </summary>
		private void SetButtonsEnabled (bool value)
		{
			_okLoginButton.collider.enabled = value;
			_fbLoginButton.collider.enabled = value;
		}

		private void LoginOKClick ()
		{
            SoundManager.Instance.playSfx("click");
		    // When OKPlugin reports a logged-in client with a non-empty user id, the button acts
		    // as logout: a LogOutPopupData is queued and this popup closes. Otherwise it tracks
		    // the click and starts the "ok" social login.
		    if (OKPlugin.ClientIsLoggedIn() && OKPlugin.loggedUserID != string.Empty && OKPlugin.loggedUserID != null)
			{
				// пользователь желает сбросить авторизацию
				PopupManager.instance.AddPopup (new LogOutPopupData ("ok"));
				CloseItemClickHandler ();
			}
			else
			{
			    TrackersModel.Instance.DoSimpleTrack("settings:popup:ok_connect",null,"settings");
				MainScript.instance.SocialLogin ("ok");
            }
		}

		private void RequestPlayerData ()
		{
            Debug.Log("Requesting player info in settings popup");
			// GetOrCreateUser may return a UserInfo that is not Ready yet. In that case it is kept
			// in _playerInfo, so OnDestroy can unsubscribe if the popup closes before the data
			// arrives.
			UserData.UserInfo playerInfo = MainScript.instance.userManager.GetOrCreateUser (MainScript.instance.activeSocialGate.GetUserId(), true);
            Debug.Log("Player info: " + playerInfo.Ready + "; " + playerInfo.userId + "; " + playerInfo.first_name + " " + playerInfo.last_name);
			if (playerInfo.Ready)
			{
                Debug.Log("Player ready: setting data");
				PlayerInfoLoadedHandler (playerInfo);
			}
			else
			{
                Debug.Log("Player not ready: waiting for event");
				_playerInfo = playerInfo;
				playerInfo.ItemUpdatedEvent += PlayerInfoLoadedHandler;
			}
		}

        private void PlayerInfoLoadedHandler(UserData.UserInfo playerInfo)
        {
            Debug.Log("Player info handler got");
            _playerName.text = playerInfo.first_name + " " + playerInfo.last_name;
            // The handler removes itself after the first update, so the name is written once per
            // subscription.
            playerInfo.ItemUpdatedEvent -= PlayerInfoLoadedHandler;
        }

		#region handlers

		private void LoginFacebookClick ()
		{
            SoundManager.Instance.playSfx("click");
            // Same logout-or-login choice as the OK button, using the Facebook SDK's login state.
            if (FB.IsLoggedIn)
			{
				PopupManager.instance.AddPopup(new LogOutPopupData("fb"));
				CloseItemClickHandler ();
			}
			else
			{
                TrackersModel.Instance.DoSimpleTrack("settings:popup:fb_connect",null,"settings");
                MainScript.instance.SocialLogin ("fb");
            }
		}
		#endregion

		protected override void OnDestroy ()
		{
			if (_fbLoginButton != null)
			{
				_fbLoginButton.OnClick -= LoginFacebookClick;
			    _rateUsButton.OnClick -= rateUsClickHandler;
			}
			if (_okLoginButton != null)
			{
				_okLoginButton.OnClick -= LoginOKClick;
			}
			if (_playerInfo != null)
			{
				_playerInfo.ItemUpdatedEvent -= PlayerInfoLoadedHandler;
			}

			// _dynTextManager is set early in InitPopupContent, so the close event is tracked only
			// for a popup that went through init.
			if (_dynTextManager != null)
			{
				// уничтожаем Localization.DynamicTextHelper
				_dynTextManager.DestroyHelper ();
                TrackersModel.Instance.DoSimpleTrack("settings:popup:close",null,"top_panel");
			}

			base.OnDestroy ();
		}

		private void muteAllSounds (bool currentStatus)
        {
            // This comparison must run before the assignments below; otherwise sound:on and
            // sound:off would never be sent.
            if (currentStatus != SoundManager.Instance.muteAllSound)
            {
                if (currentStatus)
                {
                    TrackersModel.Instance.DoSimpleTrack("sound:off", null, "settings");
                }
                else
                { 
                    TrackersModel.Instance.DoSimpleTrack("sound:on", null, "settings");
                }
            }
		    SoundManager.Instance.muteAllSound = currentStatus;
		    SoundManager.Instance.muteSfx = currentStatus;
		    SoundManager.Instance.muteMusic = currentStatus;

            // Both prefs get the same 1 or 0 and are saved at once, so the music and effects mute
            // state lasts across restarts.
            PlayerPrefs.SetInt("MuteMusic", currentStatus ? 1 : 0);
		    PlayerPrefs.SetInt("MuteSFX", currentStatus ? 1 : 0);
		    PlayerPrefs.Save();

            Debug.Log("muteAllSounds :" + SoundManager.Instance.muteAllSound);

            // Muting also stops effects that are already playing.
            if (currentStatus)
            {
                SoundsConstant.StopAllSfx();
            }
		}



		/// <summary>
		/// Tracks the click, plays the click sound, then opens the app's store listing through
		/// Application.OpenURL.
		/// </summary>
		private void rateUsClickHandler()
        {
            TrackersModel.Instance.DoSimpleTrack("settings:rate_us",null,"settings");
            SoundManager.Instance.playSfx("click");
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.ralrevo.royalfortuneslots");
		}
	}
}
