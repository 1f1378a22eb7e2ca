/*
 * Asks the player to confirm logging out of the social network named by snCode. Only the button
 * matching the "fb" or "ok" code stays visible, and it calls MainScript.SocialLogout. Cancel and
 * the close button both close the popup, and the close tracking event uses _closedByCancel to
 * record which one was pressed.
 */
using System.Collections;

namespace Popups.Windows {
    public class LogOutPopup : BasePopup {

        #region Fields

        private tk2dUIItem _logOutButtonFB;
        private tk2dUIItem _logOutButtonOK;
        private tk2dUIItem _cancelButton;
        /// <summary>
        /// Set only by ClosedByCancel; any other way of closing is reported as "close".
        /// </summary>
        private bool _closedByCancel;

        private tk2dUIItem _logoutButton;
        private string snCode;

        #endregion

        #region Constructors

        public LogOutPopup() {
        }

        #endregion

        #region Init

        public override void InitPopupContent(Popups.Data.PopupData popupData) {
            base.InitPopupContent(popupData);

            _logOutButtonFB = transform.FindChild("LogOutButtons/LoginButtonFB").GetComponent<tk2dUIItem>();
            _logOutButtonOK = transform.FindChild("LogOutButtons/LoginButtonOK").GetComponent<tk2dUIItem>();
            _cancelButton = transform.FindChild("Cancel").GetComponent<tk2dUIItem>();

            snCode = (popupData as Popups.Data.LogOutPopupData).snCode;
            // The other network's button is hidden, so only one logout button shows.
            if (snCode == "fb") {
                _logoutButton = _logOutButtonFB;
                _logOutButtonOK.gameObject.SetActive(false);
            } else if (snCode == "ok") {
                _logoutButton = _logOutButtonOK;
                _logOutButtonFB.gameObject.SetActive(false);
            }

            _logoutButton.OnClick += LogOutBtnClickHandler;
            _cancelButton.OnClick += ClosedByCancel;

            InitCustomCloseItem(transform.Find("CloseButton").GetComponent<tk2dUIItem>());

            TrackersModel.Instance.DoSimpleTrack("logout:popup:open", null, "settings");
        }

        #endregion

        #region Overrided methods

        protected override void OnDestroy() {
            // Skipped when init never found the buttons, so there is nothing to unsubscribe.
            if (_logOutButtonFB != null) {
                // Both buttons are unsubscribed, whichever was the one subscribed.
                _logOutButtonFB.OnClick -= LogOutBtnClickHandler;
                _logOutButtonOK.OnClick -= LogOutBtnClickHandler;
            }
            if (_cancelButton != null) {
                _cancelButton.OnClick -= ClosedByCancel;
            }
            TrackersModel.Instance.DoSimpleTrack("logout:popup:close", new Hashtable() { { "source", _closedByCancel ? "cancel" : "close" } }, "settings");
            base.OnDestroy();
        }

        #endregion

        #region Events

        /// <summary>
        /// Sets the flag before closing, so the close tracking in OnDestroy reports the cancel
        /// source.
        /// </summary>
        private void ClosedByCancel() {
            _closedByCancel = true;
            CloseItemClickHandler();
        }

        /// <summary>
        /// Does not close the popup itself; it only tracks with the sn code and starts the logout.
        /// </summary>
        private void LogOutBtnClickHandler() {
            TrackersModel.Instance.DoSimpleTrack("logout:popup:logout", new Hashtable() { { "sn", snCode } }, "settings");
            MainScript.instance.SocialLogout();
        }

        #endregion
    }
}
