/*
 * Startup popup that asks the user to log in with one of two social options or go on as a guest,
 * and stores a do-not-show preference. Each button records its choice in socialStatus and calls
 * ProcessUserChoice, which tracks the choice and passes it to AppStarter.LoginFromInitPopup.
 */
using UnityEngine;
using System.Collections;
using Popups.Data;

namespace Popups.Windows
{
	public class BeforeAppConnectPopup : BasePopup {
		public const string DONT_SHOW_SETTING = "DontShowConnectOnStart";
		private tk2dUIItem _closeButton;
		private tk2dUIItem _fbButton;
		private tk2dUIItem _okButton;
		private tk2dUIToggleButton _dontShowSwitch;
		private string socialStatus;

		public BeforeAppConnectPopup() {}

		public override void InitPopupContent(PopupData popupData) {
			base.InitPopupContent(popupData);
			_closeButton = base.transform.Find("CloseButton").GetComponent<tk2dUIItem>();
			_fbButton = base.transform.Find("LoginButtons/LoginButtonFB").GetComponent<tk2dUIItem>();
			_okButton = base.transform.Find("LoginButtons/LoginButtonOK").GetComponent<tk2dUIItem>();
			_dontShowSwitch = base.transform.Find("DontShowTick/TickUI").GetComponent<tk2dUIToggleButton>();
			TrackersModel.Instance.DoSimpleTrack("before_connect:open", null, "startup");
			_closeButton.OnClick += CloseButtonClick;
			_fbButton.OnClick += FBClick;
			_okButton.OnClick += OKClick;
			_dontShowSwitch.OnToggle += DontShowClick;
		}

		private void CloseButtonClick() {
			socialStatus = "guest";
			ProcessUserChoice();
		}

		private void FBClick() {
			socialStatus = "fb";
			ProcessUserChoice();
		}

		private void OKClick() {
			socialStatus = "ok";
			ProcessUserChoice();
		}

		private void DontShowClick(tk2dUIToggleButton button) {
			// Written and saved on every toggle, so the choice persists even if the app stops
			// before a button is pressed.
			PlayerPrefs.SetInt(DONT_SHOW_SETTING, _dontShowSwitch.IsOn ? 1 : 0);
			PlayerPrefs.Save();
		}

		private void ProcessUserChoice() {
			TrackersModel.Instance.DoSimpleTrack("before_connect:close", new Hashtable { { "logged_as", socialStatus }, { "dont_show", _dontShowSwitch.IsOn ? 1 : 0 } }, "startup");
			// Guest is passed as null; the other choices pass their status string, "fb" or "ok".
			// The popup does not close itself here.
			if (socialStatus == "guest") {
				AppStarter.instance.LoginFromInitPopup(null);
			} else {
				AppStarter.instance.LoginFromInitPopup(socialStatus);
			}
		}
	}
}
