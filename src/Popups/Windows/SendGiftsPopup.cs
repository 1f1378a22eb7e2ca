/*
 * Lets the player choose app friends and send them gifts. The left list holds friends who have not
 * been sent a gift in the last 24 hours, and the right list holds the ones chosen. Selection
 * changes on each friend's data move it into or out of the right list. They also switch between
 * the hint and the send button. Sending stamps each chosen friend's gift time, removes them from
 * both lists and sends their ids to the server.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Popups.Data;
using Friends;

namespace Popups.Windows {
	public class SendGiftsPopup : BasePopup {
		private GameObject _hint;
		private GameObject _enabledButton;
		private ContainerUtils.ScrollItemsContainerV _fullFriendList;
		private ContainerUtils.SendGiftListScrollableV _selectedFriendList;
		private tk2dUIItem _selectAllButton;
		private tk2dUIItem _sendGiftsButton;
		private tk2dUIItem _inviteButton;
		private GameObject _noMoreFriends;

		private List<FriendItemData> _appFriends;

		public override void InitPopupContent(PopupData popupData) {
			base.InitPopupContent(popupData);

			_noMoreFriends = transform.Find("NoMoreFriends").gameObject;
			_inviteButton = transform.Find("NoMoreFriends/InviteMoreFriends").GetComponent<tk2dUIItem>();
			_inviteButton.OnClick += InviteButtonClick;
			_noMoreFriends.SetActive(false);
			
			_hint = transform.Find("Hint").gameObject;
			_enabledButton = transform.Find("SendGiftsButton").gameObject;
			_fullFriendList = transform.Find("LeftScrollableContainer").GetComponent<ContainerUtils.ScrollItemsContainerV>();
			_fullFriendList.InitiateContainer(false);
			_selectedFriendList = transform.Find("RightScrollableContainer").GetComponent<ContainerUtils.SendGiftListScrollableV>();
			_selectedFriendList.InitiateContainer(true);

			_selectAllButton = transform.Find("SelectAllButton").GetComponent<tk2dUIItem>();
			_selectAllButton.OnClick += SelectAllButtonClick;

			_sendGiftsButton = transform.Find("SendGiftsButton").GetComponent<tk2dUIItem>();
			_sendGiftsButton.OnClick += SendGiftsButtonClick;

			// Uses an already loaded friend list directly. Otherwise it subscribes to
			// ListReadyEvent and requests the list.
			if(MainScript.instance.friendsManager.appFriends.Count > 0){
				Debug.Log("App Friends at start popup: " + MainScript.instance.friendsManager.appFriends.Count);
				FriendsListReadyHandler(true);
			}

			else{
				MainScript.instance.friendsManager.ListReadyEvent += FriendsListReadyHandler;
				MainScript.instance.friendsManager.RequestAppFriendsList();
			}
			// Starts with the hint shown and the send button hidden. _enabledButton and
			// _sendGiftsButton both refer to the same SendGiftsButton object.
			SetReadySendMode(false);
			
			TrackersModel.Instance.DoTrack(new TrackParamsVO("send_gift:open", "take_gifts", null));
		}

		/// <summary>
		/// Runs only for the app-friends list and unsubscribes at once. Friends whose last gift
		/// time plus 86400 seconds is earlier than now are reset, watched and listed. For example,
		/// a gift at 1000 is sendable again at 87401 but not at 87400.
		/// </summary>
		private void FriendsListReadyHandler(bool appFriends){
			if(appFriends){
				MainScript.instance.friendsManager.ListReadyEvent -= FriendsListReadyHandler;
				if(MainScript.instance.friendsManager.appFriends.Count > 0){
					_appFriends = MainScript.instance.friendsManager.appFriends;
					List<object> sendableFriends = new List<object>();
					int currSec = MainScript.GetCurrentSeconds();
					int giftIntervalSeconds = 86400;
					for(int i = 0; i < _appFriends.Count; ++i){
						if(_appFriends[i].sentGiftTime +  giftIntervalSeconds < currSec){
							_appFriends[i].Reset();
							_appFriends[i].statusChangedEvent += ItemChangedStatusHandler;
							sendableFriends.Add(_appFriends[i]);
						}
					}
					if(sendableFriends.Count > 0){
						_fullFriendList.SetItemsData(sendableFriends);
					}else{
						_noMoreFriends.SetActive(true);
						_selectAllButton.gameObject.SetActive(false);
					}
				}else{
					_noMoreFriends.SetActive(true);
					_selectAllButton.gameObject.SetActive(false);
				}
			}
		}
		
		/// <summary>
		/// The ready mode switches on when the first friend is added to the right list and off
		/// again when the last one is removed.
		/// </summary>
		private void ItemChangedStatusHandler(FriendItemData item) {
			if (item.Selected) {
				if (_selectedFriendList.ItemsAmount == 0) {
					SetReadySendMode(true);
				}
				_selectedFriendList.AddItemData(item);
			} else {
				_selectedFriendList.RemoveItemData(item);
				if (_selectedFriendList.ItemsAmount == 0) {
					SetReadySendMode(false);
				}
			}
		}
		
		private void SetReadySendMode(bool enable) {
			_hint.SetActive(!enable);
			_enabledButton.SetActive(enable);
		}

		/// <summary>
		/// Marks every app friend as selected, including friends filtered out above. Only the
		/// listed ones have ItemChangedStatusHandler attached.
		/// </summary>
		private void SelectAllButtonClick() {
			if (_appFriends != null) {
				foreach (var friendItemData in _appFriends) {
					friendItemData.Selected = true;
				}
			}
		}
		
		private void InviteButtonClick() {
			TrackersModel.Instance.DoSimpleTrack("friends_panel:open", null, "send_gifts");
			InviteFriendsPopupData.trackPlace = "send_gifts";
			MainScript.instance.friendsManager.InviteFriendsRequest();
			CloseItemClickHandler();
		}

		/// <summary>
		/// The ids and the num_friends count are taken before the selected list is emptied.
		/// </summary>
		private void SendGiftsButtonClick() {
			var sendItems = _selectedFriendList.GetItemsData();
			string[] usersIds = new string[sendItems.Count];
			int currSec = MainScript.GetCurrentSeconds();

			for (int i = 0; i < sendItems.Count; ++i) {
				var sendItem = sendItems[i] as FriendItemData;
				sendItem.sentGiftTime = currSec;
				usersIds[i] = sendItem.userInfo.userId;
				sendItem.statusChangedEvent -= ItemChangedStatusHandler;
				_fullFriendList.RemoveItemData(sendItem);
			}
			
			var hash = new Hashtable ();
			hash.Add("num_friends", sendItems.Count);
			TrackersModel.Instance.DoSimpleTrack("send_gift:send", hash, "take_gifts");
			
			// This loop ends only because RemoveItemData shrinks sendItems. That means
			// GetItemsData must return the selected list's live collection.
			while (sendItems.Count > 0) {
				_selectedFriendList.RemoveItemData(sendItems[0]);
			}
			
			if(_fullFriendList.ItemsAmount == 0){
				_noMoreFriends.SetActive(true);
			}
			
			SetReadySendMode(false);
			
			ServerConnector.instance.SendRequest(new SendGiftsRequest(usersIds));
		}

		/// <summary>
		/// The null check skips teardown when InitPopupContent never ran. ListReadyEvent is
		/// unhooked here as well, in case the friend list never arrived while the popup was open.
		/// </summary>
		protected override void OnDestroy() {
			if (_selectAllButton != null) {
				_inviteButton.OnClick -= InviteButtonClick;
				_selectAllButton.OnClick -= SelectAllButtonClick;
				_sendGiftsButton.OnClick -= SendGiftsButtonClick;
				TrackersModel.Instance.DoSimpleTrack("send_gift:close", null, "take_gifts");
				MainScript.instance.friendsManager.ListReadyEvent -= FriendsListReadyHandler;
				
				if (_appFriends != null) {
					foreach(var friendItemData in _appFriends){
						friendItemData.statusChangedEvent -= ItemChangedStatusHandler;
					}
				}
			}
			base.OnDestroy();
		}
	}
}
