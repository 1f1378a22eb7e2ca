/*
 * Lists gifts received from friends and lets the player collect them one at a time or all at once,
 * or invite friends and send gifts when there are none. Init wires the buttons, then either uses
 * the app-friends list if it is already loaded or subscribes to ListReadyEvent and requests that
 * list. Once friends are known, the subscription moves to GiftsListReadyHandler and gifts are
 * requested. SetNoGiftsMessage decides which buttons are visible. OnDestroy removes the event
 * subscriptions and tracks the close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Localization;

namespace Popups.Windows {

    public class FriendsGiftsPopup : BasePopup, IDynamicTextContainer {

        #region Dynamic keys

        private const string COLLECT_ALL_BUTTON = "FRIENDS_GIFTS_COLLECT_ALL_BUTTON_TITLE";
        private const string INVITE_BUTTON = "FRIENDS_GIFTS_INVITE_BUTTON_TITLE";

        #endregion

        #region Fields

        /// <summary>
        /// Created first in InitPopupContent, so OnDestroy uses its presence to decide whether to
        /// track the close and destroy the helper.
        /// </summary>
        private DynamicTextHelper _dynTextHelper;

        private tk2dUIItem _collectAllButton;
        private tk2dUIItem _inviteButton;
        private tk2dUIItem _sendButton;
        /// <summary>
        /// Title of the collect-all button; SetNoGiftsMessage switches it between the collect-all
        /// and invite texts.
        /// </summary>
        private tk2dTextMesh _collectAllTitle;

        private ContainerUtils.ScrollItemsContainerV _itemsContainer;
        private GameObject _noGiftsMessage;

        private GameObject _hasFriendsButtons;

        /// <summary>
        /// Holds the list read from friendsManager.receivedGifts in init; the collect handlers
        /// remove entries from it as gifts are taken.
        /// </summary>
        private List<Friends.ReceivedGiftItemData> _gifts;

        #endregion

        #region Constructors
        
        public FriendsGiftsPopup() {

        }

        #endregion

        #region LocalizationDynamicTextHelper

        /// <summary>
        /// Default texts for the two button-title keys that SetNoGiftsMessage places on the
        /// collect-all title.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> GetDynamicTextsDictionary() {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();

            dictionary.Add(COLLECT_ALL_BUTTON, "Collect all");
            dictionary.Add(INVITE_BUTTON, "Invite friends");
            return dictionary;
        }

        public string GetDictionaryName() {
            return "FriendsGiftsPopup";
        }

        #endregion

        #region Init

        public override void InitPopupContent(Popups.Data.PopupData popupData) {
            base.InitPopupContent(popupData);
            _dynTextHelper = new DynamicTextHelper();

            _noGiftsMessage = transform.Find("NoGifts").gameObject;
            //switch off by default
            _noGiftsMessage.SetActive(false);

            _hasFriendsButtons = transform.Find("HasFriendsButtons").gameObject;

            _collectAllButton = transform.Find("CollectAllButton").GetComponent<tk2dUIItem>();
            _collectAllTitle = _collectAllButton.GetComponentInChildren<tk2dTextMesh>();

            _itemsContainer = transform.Find("ScrollableContainerV").GetComponent<ContainerUtils.ScrollItemsContainerV>();
            _itemsContainer.InitiateContainer(false);
            _gifts = MainScript.instance.friendsManager.receivedGifts;

            _inviteButton = _hasFriendsButtons.transform.Find("InviteFriendsButton").GetComponent<tk2dUIItem>();
            _sendButton = _hasFriendsButtons.transform.Find("SendGiftsButton").GetComponent<tk2dUIItem>();

            _collectAllButton.OnClick += CollectAllClick;
            _inviteButton.OnClick += InviteClick;
            _sendButton.OnClick += SendClick;

            // Both button groups start hidden; SetNoGiftsMessage shows the right one once the gift
            // list is known.
            _collectAllButton.gameObject.SetActive(false);
            _hasFriendsButtons.gameObject.SetActive(false);

            bool knownFriends = false;
            // If friends are already loaded, gifts are requested right away; knownFriends records
            // which path was taken for the open tracking event.
            if (MainScript.instance.friendsManager.appFriends.Count > 0) {
                knownFriends = true;
                Debug.Log("AppFriends at start popup: " + MainScript.instance.friendsManager.appFriends.Count);
                AppFriendsListReady(true);
            } else {
                //sending request for friends and showing data when ready
                MainScript.instance.friendsManager.ListReadyEvent += AppFriendsListReady;
                MainScript.instance.friendsManager.RequestAppFriendsList();
            }

            TrackersModel.Instance.DoSimpleTrack("take_gift:open", new Hashtable() { { "friend_list_ready", knownFriends } }, "lobby");
        }

        #endregion

        #region Call-backs

        /// <summary>
        /// Called directly from init or by ListReadyEvent. Only on a true result does it move the
        /// subscription from this handler to GiftsListReadyHandler before requesting gifts, so the
        /// same event then delivers the gift list. On false it stays subscribed and waits for the
        /// next ListReadyEvent.
        /// </summary>
        private void AppFriendsListReady(bool appFriends) {
            if (appFriends) {
                MainScript.instance.friendsManager.ListReadyEvent -= AppFriendsListReady;

                MainScript.instance.friendsManager.ListReadyEvent += GiftsListReadyHandler;
                MainScript.instance.friendsManager.RequestGifts(false);
            }
        }

        /// <summary>
        /// This stays subscribed after it runs, so every later ListReadyEvent rebuilds the list; each
        /// gift's collectEvent keeps a single subscription.
        /// </summary>
        private void GiftsListReadyHandler(bool appFriends) {
            if (appFriends) {
                Debug.Log("Ready to display list: " + MainScript.instance.friendsManager.appFriends.Count + " / " + _gifts.Count);

                if (_gifts.Count > 0) {
                    List<System.Object> dataList = new List<System.Object>();

                    for (int i = 0; i < _gifts.Count; i++) {
                        dataList.Add(_gifts[i]);
                        _gifts[i].collectEvent -= CollectItemHandler;
                        _gifts[i].collectEvent += CollectItemHandler;
                    }

                    _itemsContainer.SetItemsData(dataList);
                    SetNoGiftsMessage(false);
                } else {
                    SetNoGiftsMessage(true);
                }
            }
        }

        /// <summary>
        /// Every requestIntervalSeconds it requests gifts with true passed to RequestGifts,
        /// skipping that round while ServerConnector.instance is null. It loops until the coroutine
        /// is stopped, and the extra yield adds one frame per round.
        /// </summary>
        private IEnumerator RequestGiftsCoroutine(float requestIntervalSeconds) {
            while (true) {
                yield return new WaitForSeconds(requestIntervalSeconds);
                if (ServerConnector.instance != null) {
                    MainScript.instance.friendsManager.RequestGifts(true);
                }
                yield return null;
            }
        }

        #endregion

        #region Pops

        /// <summary>
        /// true means no gifts are shown. With app friends, the invite and send pair is shown.
        /// Without friends, the collect-all button is reused with the invite title, and
        /// CollectAllClick sends it to InviteClick because the list is empty. false shows the
        /// collect-all button with its own title.
        /// </summary>
        private void SetNoGiftsMessage(bool enabled) {
            _noGiftsMessage.SetActive(enabled);

            if (enabled) {
                if (MainScript.instance.friendsManager.appFriends.Count > 0) {
                    _hasFriendsButtons.SetActive(true);
                    _collectAllButton.gameObject.SetActive(false);
                } else {
                    _hasFriendsButtons.SetActive(false);
                    _collectAllButton.gameObject.SetActive(true);
                    _dynTextHelper.SetTextContent(_collectAllTitle, INVITE_BUTTON);
                }
            } else {
                _collectAllButton.gameObject.SetActive(true);
                _hasFriendsButtons.SetActive(false);
                _dynTextHelper.SetTextContent(_collectAllTitle, COLLECT_ALL_BUTTON);
            }
        }

        /// <summary>
        /// Runs when one gift raises collectEvent. It drops the gift from the view and the list,
        /// unsubscribes, and shows the empty state when the last item goes. It then tracks the take
        /// and sends a collect request holding only this gift's id.
        /// </summary>
        private void CollectItemHandler(Friends.ReceivedGiftItemData itemData) {
            _itemsContainer.RemoveItemData(itemData);
            itemData.collectEvent -= CollectItemHandler;
            _gifts.Remove(itemData);

            if (_itemsContainer.ItemsAmount == 0) {
                SetNoGiftsMessage(true);
            }

            string[] giftIds = new string[1];
            giftIds[0] = itemData.id;

            TrackersModel.Instance.DoSimpleTrack("take_gift:take", null, "lobby");
            ServerConnector.instance.SendRequest(new CollectGiftsRequest(giftIds));
        }

        /// <summary>
        /// Always removes index 0 until the list is empty, so i fills giftIds in list order without
        /// skipping entries. For 3 gifts the request carries their 3 ids and the tracker gets gifts
        /// = 3. With no gifts the button acts as invite, matching the title SetNoGiftsMessage set.
        /// </summary>
        private void CollectAllClick() {
            if (_gifts.Count > 0) {
                string[] giftIds = new string[_gifts.Count];
                int i = 0;
                while (_gifts.Count > 0) {
                    giftIds[i++] = _gifts[0].id;
                    _gifts[0].collectEvent -= CollectItemHandler;
                    _itemsContainer.RemoveItemData(_gifts[0]);
                    _gifts.RemoveAt(0);
                }

                TrackersModel.Instance.DoSimpleTrack("take_gift:take_all", new Hashtable() { { "gifts", giftIds.Length } }, "lobby");
                ServerConnector.instance.SendRequest(new CollectGiftsRequest(giftIds));
                SetNoGiftsMessage(true);
            } else {
                InviteClick();
            }
        }

        private void InviteClick() {
            TrackersModel.Instance.DoSimpleTrack("friends_panel:open", null, "take_gifts");

            // Sets the static place that InviteFriendsPopup passes with each of its tracking calls
            // before the invite request is made.
            Popups.Data.InviteFriendsPopupData.trackPlace = "take_gifts";
            MainScript.instance.friendsManager.InviteFriendsRequest();

            CloseItemClickHandler();
        }

        private void SendClick() {
            PopupManager.instance.AddPopup(new Popups.Data.SendGiftsPopupData());
            CloseItemClickHandler();
        }

        private void InviteDialogClosed(FBResult result) {

        }

        #endregion

        #region Destroy

        /// <summary>
        /// A set _collectAllButton means init got past the button lookups, so there are
        /// subscriptions to remove. Removing both ListReadyEvent handlers covers whichever one is
        /// still active.
        /// </summary>
        protected override void OnDestroy() {
            if (_collectAllButton != null) {
                _collectAllButton.OnClick -= CollectAllClick;
                _collectAllButton.OnClick -= InviteClick;
                MainScript.instance.friendsManager.ListReadyEvent -= AppFriendsListReady;
                MainScript.instance.friendsManager.ListReadyEvent -= GiftsListReadyHandler;

                for (int i = 0; i < _gifts.Count; i++) {
                    _gifts[i].collectEvent -= CollectItemHandler;
                }
            }

            if (_dynTextHelper != null) {
                TrackersModel.Instance.DoSimpleTrack("take_gift:close", null, "lobby");
                _dynTextHelper.DestroyHelper();
            }

            base.OnDestroy();
        }

        #endregion

    }
}
