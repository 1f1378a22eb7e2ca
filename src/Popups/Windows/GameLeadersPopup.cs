/*
 * Shows the global leaderboard after asking the server for fresh ratings. Init subscribes to
 * ServerReply and sends GameRatingRequest; the first GameRatingResponse unsubscribes and fills the
 * view from ratingManager.globalRating. Places 1 to 3 go to fixed top items, and the remaining
 * entries go into a horizontal scroll container.
 */
using System.Collections.Generic;
using Popups.Items;

namespace Popups.Windows {

    public class GameLeadersPopup : BasePopup {

        #region Fields

        private RatingItemDisplay[] _itemDisplays;
        private ContainerUtils.ScrollItemsContainerH _itemsContainer;

        #endregion

        #region Constructors

        public GameLeadersPopup() {
        }

        #endregion

        #region Init

        public override void InitPopupContent(Popups.Data.PopupData popupData) {
            base.InitPopupContent(popupData);

            _itemsContainer = GetComponentInChildren<ContainerUtils.ScrollItemsContainerH>();

            ServerConnector.instance.ServerReply += ServerReplyHandler;
            ServerConnector.instance.SendRequest(new GameRatingRequest());

            TrackersModel.Instance.DoTrack(new TrackParamsVO("leaderbord:open", "top_panel", null));
        }

        /// <summary>
        /// With 5 ratings, entries 0 to 2 fill Place_1 to Place_3 and entries 3 and 4 go into the
        /// container. With 3 or fewer ratings, the container is never initiated or filled.
        /// </summary>
        private void FillPopupContent() {
            List<Ratings.RatingItem> globalRatingItems = MainScript.instance.ratingManager.globalRating;
            if (globalRatingItems.Count > 0) {
                transform.Find("Place_1").gameObject.GetComponent<GameLeaderTopRatingItem>().SetData(globalRatingItems[0]);
            }

            if (globalRatingItems.Count > 1) {
                transform.Find("Place_2").gameObject.GetComponent<GameLeaderTopRatingItem>().SetData(globalRatingItems[1]);
            }

            if (globalRatingItems.Count > 2) {
                transform.Find("Place_3").gameObject.GetComponent<GameLeaderTopRatingItem>().SetData(globalRatingItems[2]);
            }

            if (globalRatingItems.Count > 3) {
                _itemsContainer.SetMasksToScreen();
                _itemsContainer.InitiateContainer(false);
                List<System.Object> items = new List<object>();

                for (int i = 3; i < globalRatingItems.Count; i++) {
                    items.Add(globalRatingItems[i]);
                }

                _itemsContainer.SetItemsData(items);

            }
        }

        #endregion

        #region Overrided methods

        /// <summary>
        /// Other response types are ignored, and the handler stays subscribed until the rating
        /// response arrives.
        /// </summary>
        private void ServerReplyHandler(ServerResponse responseInstance) {
            if (responseInstance is GameRatingResponse) {
                ServerConnector.instance.ServerReply -= ServerReplyHandler;
                FillPopupContent();
            }
        }

        protected override void OnDestroy() {
            // A set _itemsContainer means init ran, so the close is tracked and the handler is
            // removed in case no reply ever came.
            if (_itemsContainer != null) {
                TrackersModel.Instance.DoTrack(new TrackParamsVO("leaderbord:close", "top_panel", null));
                ServerConnector.instance.ServerReply -= ServerReplyHandler;
            }

            base.OnDestroy();
        }

        #endregion
    }

}
