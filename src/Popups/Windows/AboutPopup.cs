using UnityEngine;
using System.Collections;
using System;

namespace Popups.Windows
{
	/// <summary>
	/// About screen with support, terms and privacy buttons. All are wired by walking the children
	/// under "Buttons".
	/// </summary>
	public class AboutPopup : BasePopup {

		public AboutPopup() {}

		public override void InitPopupContent(Popups.Data.PopupData popupData) {
			base.InitPopupContent(popupData);
			InitCustomCloseItem(base.transform.Find("CloseButton").GetComponent<tk2dUIItem>());
			TrackersModel.Instance.DoSimpleTrack("about:popup:open", null, "top_panel");
			// Any up/down button under "Buttons" gets this handler. Which link it opens depends on
			// the GameObject name.
			Component[] items = base.transform.Find("Buttons").gameObject.GetComponentsInChildren(typeof(tk2dUIUpDownButton));
			for (int i = 0; i < items.Length; ++i) {
				tk2dUIUpDownButton button = items[i] as tk2dUIUpDownButton;
				if (button != null) {
					button.uiItem.OnClickUIItem += AboutButtonClickHandler;
				}
			}
		}

		protected override void OnDestroy() {
			// Finds the same button set again to unsubscribe. This relies on the hierarchy not
			// changing while the popup is open.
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
			string type = string.Empty;
			// Names that match no case leave url empty, so no tracking fires and nothing opens.
			switch (uiItem.gameObject.name) {
				case "SupportLinkButton":
					// The support form is opened prefilled through query parameters that carry
					// client and user details, so it goes over https.
					url = "https://support.ralrevo.com/anonymous_requests/new/?";
					string fieldAlias1 = "ticket_fields_22255872";
					string fieldAlias2 = "ticket_fields_22273981";
					string fieldAlias3 = "ticket_fields_22273991";
					string fieldAlias4 = "ticket_fields_22274001";
					string fieldAlias5 = "ticket_fields_22277888";
					string fieldAlias6 = "ticket_fields_22262773";
					string fieldAlias7 = "ticket_fields_22278117";
					string fieldAlias8 = "ticket_fields_22255522";
					string fieldAlias9 = "ticket_fields_22277346";
					string fieldAlias10 = "ticket_fields_22277336";
					string fieldAlias11 = "ticket_fields_22278197";
					// The date and device strings may contain spaces or symbols, so they are
					// escaped. The numeric and enum values are appended unescaped.
					url += fieldAlias1 + "=" + WWW.EscapeURL(DateTime.UtcNow.ToString());
					url += "&" + fieldAlias2 + "=" + MtmPlugin.MtmBundleVersionClient();
					url += "&" + fieldAlias3 + "=" + MainScript.gameData.user.serverId;
					url += "&" + fieldAlias4 + "=" + Application.systemLanguage;
					url += "&" + fieldAlias5 + "=" + WWW.EscapeURL(SystemInfo.deviceModel);
					url += "&" + fieldAlias6 + "=" + WWW.EscapeURL(SystemInfo.operatingSystem);
					url += "&" + fieldAlias7 + "=" + MainScript.gameData.user.pay_count;
					url += "&" + fieldAlias9 + "=" + MainScript.gameData.user.money;
					url += "&" + fieldAlias10 + "=" + MainScript.gameData.user.socialId;
					url += "&" + fieldAlias11 + "=mobile";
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
			if (url != string.Empty) {
				TrackersModel.Instance.DoSimpleTrack("about:popup:click", new Hashtable { { "button", type } }, "about");
				Application.OpenURL(url);
			}
		}
	}
}
