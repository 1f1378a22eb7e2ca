/*
 * Tells the player the app needs an update and opens the store page when the update button is
 * pressed. Init wires the button and tracks the open, and each press is tracked before the page is
 * opened.
 */
using System.Collections;
using UnityEngine;

namespace Popups.Windows {
    public class NeedUpdateVersionPopup : BasePopup {

        #region Fields

        private Hashtable trackerParams;

        #endregion

        #region Constructors

        public NeedUpdateVersionPopup() {
        }

        #endregion

        #region Init

        public override void InitPopupContent(Popups.Data.PopupData popupData) {
            base.InitPopupContent(popupData);

            trackerParams = new Hashtable();
            // Filled in but not passed to any tracking call.
            trackerParams.Add("version", MtmPlugin.MtmBundleVersionClient());

            transform.Find("UpdateButton").GetComponent<tk2dUIItem>().OnClick += UpdateButtonClick;
            TrackersModel.Instance.DoSimpleTrack("need_update:open", null, "startup");
        }

        #endregion

        #region Overrided methods

        /// <summary>
        /// Tracks the press first, then hands the store page address to Application.OpenURL.
        /// </summary>
        private void UpdateButtonClick() {
            TrackersModel.Instance.DoSimpleTrack("need_update:update_button", null, "startup");
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.ralrevo.royalfortuneslots");
        }

        #endregion

    }
}
