/*
 * Shows one friend in a gift-sending list with an avatar, a name and either a select switch or a
 * remove button. SetData binds the row to a FriendItemData and listens for its status changes so
 * the tick mark mirrors Selected. Clicks only change the item's Selected flag. The avatar comes
 * from the user manager when it is loaded; otherwise the row waits for the user's update event.
 * OnDisable and OnDestroy drop those subscriptions.
 */
using UnityEngine;
using Friends;

namespace Popups.Items
{
	public class SendGiftScrollItem : ContainerUtils.ScrollItemV {
		private tk2dTextMesh _userName;
		private tk2dUIItem _selectButton;
		private GameObject _selectMark;
		private tk2dUIItem _removeButton;
		private FriendItemData friendItem;
		private GameObject _avatar;
		/// <summary>
		/// One texture for all rows, taken from the first row's material and used to reset recycled
		/// rows.
		/// </summary>
		private static Texture2D _defaultTexture = null;
		private Texture2D _customTexture;

		public SendGiftScrollItem() {}

		protected override void InitContent(bool ignoreInstanceActions = false) {
			base.InitContent(ignoreInstanceActions);
			_avatar = base.transform.Find("Avatar/UserAvatar").gameObject;
			if (_defaultTexture == null) {
				_defaultTexture = _avatar.renderer.material.GetTexture("_MainTex") as Texture2D;
			}
			_customTexture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
			_userName = base.transform.Find("UserName").gameObject.GetComponent<tk2dTextMesh>();
			_selectButton = base.transform.Find("SelectSwitcher").gameObject.GetComponent<tk2dUIItem>();
			_selectButton.OnClick += SelectButtonClick;
			_selectMark = base.transform.Find("SelectSwitcher/EnabledMark").gameObject;
			_removeButton = base.transform.Find("RemoveButton").gameObject.GetComponent<tk2dUIItem>();
			// Rows start in select mode; EnableRemovableMode swaps the two buttons.
			_removeButton.gameObject.SetActive(false);
			_removeButton.OnClick += RemoveButtonClick;
			_selectMark.SetActive(false);
		}

		private void SelectButtonClick() {
			friendItem.Selected = !friendItem.Selected;
		}

		private void RemoveButtonClick() {
			friendItem.Selected = false;
		}

		private void UpdateSelectedStatus(FriendItemData item) {
			// Ignores events for any other item.
			if (item == friendItem) {
				_selectMark.SetActive(item.Selected);
			}
		}

		public override void SetData(object data) {
			// The row may be rebound, so listeners on the previous friend are removed first.
			if (friendItem != null) {
				friendItem.statusChangedEvent -= UpdateSelectedStatus;
				friendItem.userInfo.ItemUpdatedEvent -= ItemUpdatedEventHandler;
			}
			base.SetData(data);
			_avatar.renderer.material.SetTexture("_MainTex", _defaultTexture);
			friendItem = data as FriendItemData;
			friendItem.statusChangedEvent += UpdateSelectedStatus;
			_selectMark.SetActive(friendItem.Selected);
			_userName.text = friendItem.DisplayName;
			// Sets the character limit to the name's length, e.g. 9 for a nine-letter name.
			_userName.maxChars = _userName.text.Length;
			if (MainScript.instance.userManager.LoadAvatarToTexture(_customTexture, friendItem.userInfo.userId)) {
				_avatar.renderer.material.SetTexture("_MainTex", _customTexture);
			} else {
				friendItem.userInfo.ItemUpdatedEvent += ItemUpdatedEventHandler;
			}
		}

		private void ItemUpdatedEventHandler(UserData.UserInfo infoItem) {
			// Matches by userId rather than by object, acts only once the avatar is cached, then
			// unsubscribes.
			if (infoItem.userId == friendItem.userInfo.userId && infoItem.avatarInCache) {
				MainScript.instance.userManager.LoadAvatarToTexture(_customTexture, friendItem.userInfo.userId);
				_avatar.renderer.material.SetTexture("_MainTex", _customTexture);
				friendItem.userInfo.ItemUpdatedEvent -= ItemUpdatedEventHandler;
			}
		}

		protected void EnableRemovableMode() {
			_selectButton.gameObject.SetActive(false);
			_removeButton.gameObject.SetActive(true);
		}

		public override float GetItemSize() {
			return 1;
		}

		void OnDisable() {
			// Re-enabling does not subscribe again; the next SetData does.
			if (friendItem != null) {
				friendItem.statusChangedEvent -= UpdateSelectedStatus;
				friendItem.userInfo.ItemUpdatedEvent -= ItemUpdatedEventHandler;
			}
		}

		protected override void OnDestroy() {
			// Reuses OnDisable to drop the friend subscriptions before the button handlers are
			// removed.
			OnDisable();
			// The button fields and the texture exist only after InitContent has run.
			if (ContentInitiated) {
				_selectButton.OnClick -= SelectButtonClick;
				_removeButton.OnClick -= RemoveButtonClick;
				Destroy(_customTexture);
			}
			base.OnDestroy();
		}
	}
}
