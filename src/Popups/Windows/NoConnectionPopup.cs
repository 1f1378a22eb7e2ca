/*
 * Reports a lost connection and offers a reload. Init tracks the error with the failed URL from
 * NoConnectionPopupData. The action button closes the popup and restarts the app through whichever
 * of AppInitializer or AppStarter exists.
 */
using System.Collections;

namespace Popups.Windows {
    public class NoConnectionPopup : BasePopup {

        #region Fields

        private tk2dUIItem _reloadBtn;

        #endregion

        #region Constructors

        public NoConnectionPopup() {
        }

        #endregion

        #region Init

        public override void InitPopupContent(Popups.Data.PopupData popupData) {
            base.InitPopupContent(popupData);

            _reloadBtn = transform.FindChild("PopupActionButton").GetComponent<tk2dUIItem>();
            _reloadBtn.OnClick += ReloadAppHandler;

            Popups.Data.NoConnectionPopupData noConnectionData = popupData as Popups.Data.NoConnectionPopupData;
            TrackersModel.Instance.DoTrack(new TrackParamsVO("error:lost_connection", string.Empty, new Hashtable() {
                {"errorURL", noConnectionData.errorURL}
            }));

        }

        #endregion

        #region Events

        /// <summary>
        /// Closes first, then prefers a full reset through AppInitializer. Only when that is absent
        /// does it re-login through AppStarter, and with neither present it just closes.
        /// </summary>
        private void ReloadAppHandler() {
            CloseItemClickHandler();

            if (AppInitializer.instance != null) {
                AppInitializer.instance.ResetApplication();
            } else if (AppStarter.instance != null) {
                AppStarter.instance.ReloginApp();
            }
        }

        #endregion

        #region Overrided methods

        protected override void OnDestroy() {
            _reloadBtn.OnClick -= ReloadAppHandler;
            base.OnDestroy();
        }

        #endregion

    }
}
