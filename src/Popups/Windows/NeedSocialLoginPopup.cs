/*
 * Stands in for a popup that needs a social login, offering "fb" and "ok" login buttons. A click
 * tracks the attempt, disables the buttons, subscribes SocialLoginHandler to loginFailedEvent and
 * starts MainScript.SocialLogin with the matching code. requestedPopupData is the popup that was
 * asked for; its type is sent with every tracking event, and CanReleasePopup adds it to
 * PopupManager before closing this one.
 */
using System.Collections;
using Popups.Data;

namespace Popups.Windows {

    public class NeedSocialLoginPopup : BasePopup {

        #region Fields

        private tk2dUIItem _fbLoginButton;
        private tk2dUIItem _okLoginButton;

        /// <summary>
        /// Also read in OnDestroy, which sends requestedPopupData.type with the close event.
        /// </summary>
        private Popups.Data.NeedSocialLoginPopupData _castedData;

        #endregion

        #region Constructors

        public NeedSocialLoginPopup() {
        }

        #endregion

        #region Init

        public override void InitPopupContent(Popups.Data.PopupData popupData) {
            base.InitPopupContent(popupData);

            InitCustomCloseItem(transform.Find("CloseButton").GetComponent<tk2dUIItem>());
            _fbLoginButton = transform.Find("LoginButtons/LoginButtonFB").GetComponent<tk2dUIItem>();
            _fbLoginButton.OnClick += LoginFacebookClick;
            _okLoginButton = transform.Find("LoginButtons/LoginButtonOK").GetComponent<tk2dUIItem>();
            _okLoginButton.OnClick += LoginOKClick;
            _castedData = popupData as Popups.Data.NeedSocialLoginPopupData;

            TrackersModel.Instance.DoSimpleTrack("besocial:popup:open", new Hashtable() { { "instead_of", _castedData.requestedPopupData.type } }, "lobby");
        }

        #endregion

        #region Overrided methods

        /// <summary>
        /// Includes the close button, so it cannot be pressed while a login is pending either.
        /// </summary>
        private void SetButtonsEnabled(bool value) {
            _fbLoginButton.collider.enabled = value;
            _okLoginButton.collider.enabled = value;
            _customCloseButton.collider.enabled = value;
        }

        private void LoginFacebookClick() {
            TrackersModel.Instance.DoSimpleTrack("besocial:popup:fb_connect", new Hashtable() { { "instead_of", _castedData.requestedPopupData.type } }, "lobby");
            // The buttons stay off until the login result, so each login subscribes once.
            SetButtonsEnabled(false);
            MainScript.instance.loginFailedEvent += SocialLoginHandler;
            MainScript.instance.SocialLogin("fb");
        }

        private void LoginOKClick() {
            TrackersModel.Instance.DoSimpleTrack("besocial:popup:ok_connect", new Hashtable() { { "instead_of", _castedData.requestedPopupData.type } }, "lobby");
            SetButtonsEnabled(false);
            MainScript.instance.loginFailedEvent += SocialLoginHandler;
            MainScript.instance.SocialLogin("ok");
        }

        /// <summary>
        /// On a failed login the buttons, turned off by the click, are turned back on.
        /// </summary>
        private void SocialLoginHandler(bool authorized) {
            // Unsubscribes on any result; after a successful login the buttons stay disabled.
            MainScript.instance.loginFailedEvent -= SocialLoginHandler;
            if (! authorized) {
                SetButtonsEnabled(true);
            }
        }

        /// <summary>
        /// Adds the popup that was originally requested, when there is one, then closes this popup.
        /// </summary>
        private void CanReleasePopup() {
            if (_castedData.requestedPopupData != null) {
                PopupManager.instance.AddPopup(_castedData.requestedPopupData);
            }
            CloseItemClickHandler();
        }

        /// <summary>
        /// A set _fbLoginButton means init ran, so _castedData is available for the close event.
        /// </summary>
        protected override void OnDestroy() {
            if (_fbLoginButton != null) {
                TrackersModel.Instance.DoSimpleTrack("besocial:popup:close", new Hashtable() { { "instead_of", _castedData.requestedPopupData.type } }, "lobby");
                _fbLoginButton.OnClick -= LoginFacebookClick;
                _okLoginButton.OnClick -= LoginOKClick;
            }

            if (AppStarter.instance != null) {
                MainScript.instance.loginFailedEvent -= SocialLoginHandler;
            }

            base.OnDestroy();
        }

        #endregion

    }
}
