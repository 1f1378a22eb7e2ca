/*
 * Runs the About popup. On open it wires each up-down button under Buttons to one click handler
 * and tracks the opening; on destroy it unwires them and tracks the closing. A click is routed by
 * the button object's name to the support form, the terms page or the privacy page, tracked with
 * its type and opened with Application.OpenURL.
 */
using UnityEngine;
using System.Collections;
using System;

namespace Popups.Windows
{
	public class AboutPopup : BasePopup {

		public AboutPopup() {}

		public override void InitPopupContent(Popups.Data.PopupData popupData) {
			base.InitPopupContent(popupData);
			InitCustomCloseItem(base.transform.Find("CloseButton").GetComponent<tk2dUIItem>());
			TrackersModel.Instance.DoSimpleTrack("about:popup:open", null, "top_panel");
			// This overload returns only active children, so buttons inactive at open get no
			// handler.
			Component[] items = base.transform.Find("Buttons").gameObject.GetComponentsInChildren(typeof(tk2dUIUpDownButton));
			for (int i = 0; i < items.Length; ++i) {
				tk2dUIUpDownButton button = items[i] as tk2dUIUpDownButton;
				if (button != null) {
					button.uiItem.OnClickUIItem += AboutButtonClickHandler;
				}
			}
		}

		protected override void OnDestroy() {
			// Repeats the lookup from InitPopupContent to remove the same handler.
			Component[] items = base.transform.Find("Buttons").gameObject.GetComponentsInChildren(typeof(tk2dUIUpDownButton));
			for (int i = 0; i < items.Length; ++i) {
				tk2dUIUpDownButton button = items[i] as tk2dUIUpDownButton;
				if (button != null) {
					button.uiItem.OnClickUIItem -= AboutButtonClickHandler;
				}
			}
			TrackersModel.Instance.DoSimpleTrack("about:popup:close", null, "top_panel");
			base.OnDestroy();
		}

		private void AboutButtonClickHandler(tk2dUIItem uiItem) {
			SoundManager.Instance.playSfx("click");
			string url = string.Empty;
			// Becomes the button value in the click tracking event.
			string type = string.Empty;
			switch (uiItem.gameObject.name) {
				case "SupportLinkButton":
					// The support form is opened prefilled through query parameters that carry
					// client and user details, so it goes over https.
					url = "https://support.ralrevo.com/anonymous_requests/new/?";
					// Each of these names is a form query key; the value appended after it
					// prefills that field.
					string dateField = "ticket_fields_22255872";
					string clientVersionField = "ticket_fields_22273981";
					string serverIdField = "ticket_fields_22273991";
					string languageField = "ticket_fields_22274001";
					string deviceModelField = "ticket_fields_22277888";
					string operatingSystemField = "ticket_fields_22262773";
					string payCountField = "ticket_fields_22278117";
					string moneyField = "ticket_fields_22277346";
					string socialIdField = "ticket_fields_22277336";
					string platformField = "ticket_fields_22278197";
					// The date, device model and OS text are escaped because they can contain
					// spaces or separators; the other values are appended unescaped.
					url += dateField + "=" + WWW.EscapeURL(DateTime.UtcNow.ToString());
					url += "&" + clientVersionField + "=" + MtmPlugin.MtmBundleVersionClient();
					url += "&" + serverIdField + "=" + MainScript.gameData.user.serverId;
					url += "&" + languageField + "=" + Application.systemLanguage;
					url += "&" + deviceModelField + "=" + WWW.EscapeURL(SystemInfo.deviceModel);
					url += "&" + operatingSystemField + "=" + WWW.EscapeURL(SystemInfo.operatingSystem);
					url += "&" + payCountField + "=" + MainScript.gameData.user.pay_count;
					url += "&" + moneyField + "=" + MainScript.gameData.user.money;
					url += "&" + socialIdField + "=" + MainScript.gameData.user.socialId;
					url += "&" + platformField + "=mobile";
					// Only the page is logged, not the user details in its query.
					Debug.Log("SUPPORT URL:\n" + url.Split('?')[0]);
					type = "support";
					break;
				case "TermsButton":
					url = "http://ralrevo.com/about/terms-of-service";
					type = "terms";
					break;
				case "PrivacyPolicyButton":
					url = "http://ralrevo.com/about/privacy-policy";
					type = "privacy";
					break;
			}
			// Any other button name leaves url empty, so only the click sound plays.
			if (url != string.Empty) {
				TrackersModel.Instance.DoSimpleTrack("about:popup:click", new Hashtable { { "button", type } }, "about");
				Application.OpenURL(url);
			}
		}
	}
}
