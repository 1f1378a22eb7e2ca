/*
 * Shows the mission leaderboard from ratingManager.missionRating. If that list is empty, it first
 * requests the ratings from the server and waits for a MissionsRatingResponse; otherwise it shows
 * the cached list at once. The top three go to fixed places and the rest into a horizontal scroll
 * container.
 */
using System.Collections.Generic;
using Popups.Items;

namespace Popups.Windows {

    public class MissionLeadersPopup : BasePopup {

        #region Private Fields

        private ContainerUtils.ScrollItemsContainerH _itemsContainer;

        #endregion

        #region Constructors

        public MissionLeadersPopup() {
        }

        #endregion

        #region Init

        public override void InitPopupContent(Popups.Data.PopupData popupData) {
            base.InitPopupContent(popupData);

            // An empty list is taken to mean not yet loaded; a filled list is shown without a new
            // request.
            List<Ratings.RatingItem> missionRatingItems = MainScript.instance.ratingManager.missionRating;
            if (missionRatingItems.Count == 0) {
                ServerConnector.instance.ServerReply += MissionRatingResponseHandler;
                ServerConnector.instance.SendRequest(new MissionsRatingRequest());
            } else {
                DisplayRating();
            }
        }

        private void MissionRatingResponseHandler(ServerResponse response) {
            if (response is MissionsRatingResponse) {
                ServerConnector.instance.ServerReply -= MissionRatingResponseHandler;
                DisplayRating();
            }
        }

        /// <summary>
        /// Reads missionRating again because it also runs after the response arrives. The container
        /// is looked up here, and only when there are more than three entries.
        /// </summary>
        private void DisplayRating() {
            List<Ratings.RatingItem> missionRatingItems = MainScript.instance.ratingManager.missionRating;

            if (missionRatingItems.Count > 0) {
                transform.Find("Place_1").gameObject.GetComponent<MissionLeaderTopRatingItem>().SetData(missionRatingItems[0]);
            }

            if (missionRatingItems.Count > 1) {
                transform.Find("Place_2").gameObject.GetComponent<MissionLeaderTopRatingItem>().SetData(missionRatingItems[1]);
            }

            if (missionRatingItems.Count > 2) {
                transform.Find("Place_3").gameObject.GetComponent<MissionLeaderTopRatingItem>().SetData(missionRatingItems[2]);
            }

            if (missionRatingItems.Count > 3) {
                _itemsContainer = GetComponentInChildren<ContainerUtils.ScrollItemsContainerH>();

                _itemsContainer.SetMasksToScreen();
                _itemsContainer.InitiateContainer(false);
                List<System.Object> items = new List<object>();

                for (int i = 3; i < missionRatingItems.Count; i++) {
                    items.Add(missionRatingItems[i]);
                }

                _itemsContainer.SetItemsData(items);

            }
        }

        #endregion

        protected override void OnDestroy() {
            // Removing a delegate that was never added does nothing, so this runs on both the
            // cached and the requested path.
            ServerConnector.instance.ServerReply -= MissionRatingResponseHandler;
            base.OnDestroy();
        }
    }
}
