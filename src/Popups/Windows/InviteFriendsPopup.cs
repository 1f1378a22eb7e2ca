/*
 * Lets the player invite friends who are not app users, one at a time or all together, through
 * activeSocialGate.DirectInviteFriend. Init wraps each notAppFriends entry in a new
 * InviteFriendItemData, subscribes to its inviteEvent and lists it in a scroll container. With no
 * such friends, it shows the no-more-friends message and the OK button instead, and SetNoFriends
 * switches to that same state once the list empties. Tracking calls use
 * InviteFriendsPopupData.trackPlace as their place.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Popups.Windows {
    public class InviteFriendsPopup : BasePopup {

        #region Fields

        private tk2dUIItem _inviteAllButton;
        private tk2dUIItem _okButton;
        private ContainerUtils.ScrollItemsContainerV _itemsContainer;
        private GameObject _noMoreFriends = null;

        /// <summary>
        /// Stays null when there was nobody to invite, which is why OnDestroy checks it before
        /// unsubscribing.
        /// </summary>
        private List<Friends.InviteFriendItemData> _invitableFriends;

        #endregion

        #region Constructors

        public InviteFriendsPopup() {

        }

        #endregion

        #region Init

        public override void InitPopupContent(Popups.Data.PopupData popupData) {
            base.InitPopupContent(popupData);
            _noMoreFriends = transform.Find("NoMoreFriends").gameObject;
            _noMoreFriends.SetActive(false);

            _inviteAllButton = transform.Find("InviteAllButton").GetComponent<tk2dUIItem>();
            _okButton = transform.Find("OkButton").GetComponent<tk2dUIItem>();
            _okButton.OnClick += OkButtonClick;

            _itemsContainer = transform.Find("ScrollableContainerV").GetComponent<ContainerUtils.ScrollItemsContainerV>();
            _itemsContainer.InitiateContainer(false);

            // The invite-all button is wired only when there are friends to list; otherwise the OK
            // button stays as the visible action.
            if (MainScript.instance.friendsManager.notAppFriends.Count > 0) {
                _invitableFriends = new List<Friends.InviteFriendItemData>();
                List<System.Object> items = new List<object>();

                foreach (Friends.FriendItemData item in MainScript.instance.friendsManager.notAppFriends) {
                    Friends.InviteFriendItemData inviteItem = new Friends.InviteFriendItemData();
                    inviteItem.userInfo = item.userInfo;
                    inviteItem.inviteEvent += InviteItemHandler;
                    _invitableFriends.Add(inviteItem);
                    items.Add(inviteItem);
                }

                _itemsContainer.SetItemsData(items);

                _inviteAllButton.OnClick += InviteAllButtonClick;
                _okButton.gameObject.SetActive(false);
            } else {
                _noMoreFriends.SetActive(true);
                _inviteAllButton.gameObject.SetActive(false);
            }
        }

        #endregion

        private void OkButtonClick() {
            _okButton.OnClick -= OkButtonClick;
            CloseItemClickHandler();
        }

        /// <summary>
        /// Gathers every remaining id in list order and sends them in one DirectInviteFriend call;
        /// with 4 friends left, num_friends is 4. The list is cleared after the loop rather than
        /// inside it, so the indexes stay valid while iterating.
        /// </summary>
        private void InviteAllButtonClick() {
            string[] friendsIds = new string[_invitableFriends.Count];

            for (int i = 0; i < _invitableFriends.Count; i++) {
                _invitableFriends[i].inviteEvent -= InviteItemHandler;
                friendsIds[i] = _invitableFriends[i].userInfo.userId;
                _itemsContainer.RemoveItemData(_invitableFriends[i]);
            }
            _invitableFriends.Clear();

            TrackersModel.Instance.DoSimpleTrack("friends_panel:invite_all", new Hashtable() { { "num_friends", friendsIds.Length } }, Popups.Data.InviteFriendsPopupData.trackPlace);

            MainScript.instance.activeSocialGate.DirectInviteFriend(friendsIds);

            SetNoFriends();
        }

        /// <summary>
        /// Runs for one friend's inviteEvent. It removes the item, unsubscribes, tracks the invite
        /// and sends an invite for that single user id. It ends in the empty state once the
        /// container has no items left.
        /// </summary>
        private void InviteItemHandler(Friends.InviteFriendItemData invitedItem) {
            _itemsContainer.RemoveItemData(invitedItem);
            _invitableFriends.Remove(invitedItem);
            invitedItem.inviteEvent -= InviteItemHandler;
            TrackersModel.Instance.DoSimpleTrack("friends_panel:invite", null, Popups.Data.InviteFriendsPopupData.trackPlace);

            MainScript.instance.activeSocialGate.DirectInviteFriend(invitedItem.userInfo.userId);

            if (_itemsContainer.ItemsAmount == 0) {
                SetNoFriends();
            }
        }

        /// <summary>
        /// Unsubscribes invite-all so the hidden button cannot send invites again, then swaps it
        /// for the message and the OK button.
        /// </summary>
        private void SetNoFriends() {
            _inviteAllButton.OnClick -= InviteAllButtonClick;
            _noMoreFriends.SetActive(true);
            _inviteAllButton.gameObject.SetActive(false);
            _okButton.gameObject.SetActive(true);
        }

        protected override void OnDestroy() {
            if (_invitableFriends != null) {
                for (int i = 0; i < _invitableFriends.Count; i++) {
                    _invitableFriends[i].inviteEvent -= InviteItemHandler;
                }
            }
            
            TrackersModel.Instance.DoSimpleTrack("friends_panel:close", null, Popups.Data.InviteFriendsPopupData.trackPlace);

            base.OnDestroy();
        }
    }
}
