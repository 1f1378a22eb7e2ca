/*
 * Offers an update to a newer client version. Update opens the store page and leaves the popup
 * open; Later tracks the click and closes through the base close handler. The tick records on the
 * popup data whether to ignore this version, and tracking events are tagged with the data's place.
 */
using UnityEngine;
using System.Collections;
using Popups.Data;

namespace Popups.Windows
{
	public class BetterUpdateVersionPopup : BasePopup {
		private const string SKIP_TEXT_ID = "SKIP_VERSION_UPDATE_CHECKBOX";
		private Hashtable trackerParams;
		private BetterUpdatePopupData betterPopupData;
		private tk2dUIItem _updateButton;
		private tk2dUIItem _laterButton;
		private tk2dUIToggleButton _ignoreSwitch;
		private tk2dTextMesh _skipText;

		public BetterUpdateVersionPopup() {}

		public override void InitPopupContent(PopupData popupData) {
			base.InitPopupContent(popupData);
			// Reads newVersion before betterPopupData is set, so the data must be a
			// BetterUpdatePopupData.
			Debug.Log("OpenBetterUpdatePopup to version: " + (popupData as BetterUpdatePopupData).newVersion);
			betterPopupData = popupData as BetterUpdatePopupData;
			trackerParams = new Hashtable();
			trackerParams.Add("version", MtmPlugin.MtmBundleVersionClient());
			_updateButton = base.transform.Find("UpdateButton").GetComponent<tk2dUIItem>();
			_updateButton.OnClick += UpdateButtonClick;
			_laterButton = base.transform.Find("LaterButton").GetComponent<tk2dUIItem>();
			_laterButton.OnClick += LaterButtonClick;
			_ignoreSwitch = base.transform.Find("DontShowTick/TickUI").GetComponent<tk2dUIToggleButton>();
			_ignoreSwitch.OnToggle += IgnoreClickHandler;
			TrackersModel.Instance.DoSimpleTrack("better_update:open", null, betterPopupData.place);
			_skipText = base.transform.Find("DontShowTick/DontShowAgainText").GetComponent<tk2dTextMesh>();
			// The label is the localized text, a space, then the offered version.
			_skipText.text = Localization.LocalizeManager.instance.GetString(SKIP_TEXT_ID) + " " + betterPopupData.newVersion;
		}

		private void UpdateButtonClick() {
			TrackersModel.Instance.DoSimpleTrack("better_update:update_button", null, betterPopupData.place);
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.ralrevo.royalfortuneslots");
		}

		private void LaterButtonClick() {
			TrackersModel.Instance.DoSimpleTrack("better_update:later_button", null, betterPopupData.place);
			CloseItemClickHandler();
		}

		private void IgnoreClickHandler(tk2dUIToggleButton button) {
			// Writes into the shared data object, so the caller that passed it in sees the flag.
			betterPopupData.ignoreThatVersion = button.IsOn;
		}

		protected override void OnDestroy() {
			// betterPopupData is set only by InitPopupContent, so the handlers are removed only
			// when it ran.
			if (betterPopupData != null) {
				_laterButton.OnClick -= LaterButtonClick;
				_updateButton.OnClick -= UpdateButtonClick;
				_ignoreSwitch.OnToggle -= IgnoreClickHandler;
			}
			base.OnDestroy();
		}
	}
}
