/*
 * Shows one friend who can be invited, with name and avatar, as a row in a vertical scroll list,
 * and calls Invite on its data when tapped. It works like FriendScrollItem: SetData resets to a
 * shared placeholder texture, loads the avatar into a texture owned by the row, or waits on the
 * user's ItemUpdatedEvent until the avatar is cached. OnDestroy removes both handlers and destroys
 * the texture.
 */
using UnityEngine;

namespace Popups.Items {
    public class InviteScrollItem : ContainerUtils.ScrollItemV {
        private static Texture2D _defaultTexture;
        
        private tk2dTextMesh _userName;

        private tk2dUIItem _itemButton;

        private Friends.InviteFriendItemData inviteData;
        
        private GameObject _avatar;
        private Texture2D _customTexture;
        
        protected override void InitContent(bool ignoreInstanceActions = false) {
            base.InitContent(ignoreInstanceActions);
            
            _userName = transform.Find("UserName").GetComponent<tk2dTextMesh>();

            _itemButton = transform.Find("ItemButton").GetComponent<tk2dUIItem>();

            _avatar = transform.Find("Avatar/UserAvatar").gameObject;

            // The first row to initialize captures the material's texture as the placeholder
            // shared by every invite row.
            if (_defaultTexture == null) {
                _defaultTexture = _avatar.renderer.material.GetTexture("_MainTex") as Texture2D;
            }
            _customTexture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
            
            _itemButton.OnClick += InviteItemClick;
        }

        public override void SetData (object data ) {
            base.SetData(data);

            // Leaves the previous user's update event before taking new data, so an old avatar
            // cannot land on a reused row.
            if (inviteData != null) {
                inviteData.userInfo.ItemUpdatedEvent -= ItemUpdatedListener;
            }
            
            _avatar.renderer.material.SetTexture("_MainTex", _defaultTexture);
            
            inviteData = data as Friends.InviteFriendItemData;
            _userName.text = inviteData.DisplayName;
            _userName.maxChars = _userName.text.Length;

            // A false result means the avatar is not ready yet. The subscription below then loads
            // it when the user's info updates.
            if (MainScript.instance.userManager.LoadAvatarToTexture(_customTexture, inviteData.userInfo.userId)) {
                _avatar.renderer.material.SetTexture("_MainTex", _customTexture);
            }
            else {
                inviteData.userInfo.ItemUpdatedEvent += ItemUpdatedListener;
            }
        }

        private void ItemUpdatedListener(UserData.UserInfo infoItem) {
            // The listener ignores other users and avatars not yet cached, and removes itself
            // after the one successful load.
            if (infoItem.userId == inviteData.userInfo.userId && inviteData.userInfo.avatarInCache) {
                MainScript.instance.userManager.LoadAvatarToTexture(_customTexture, inviteData.userInfo.userId);
                _avatar.renderer.material.SetTexture("_MainTex", _customTexture);
                inviteData.userInfo.ItemUpdatedEvent -= ItemUpdatedListener;
            }
        }
        private void TryUpdateAvatar() {
            _avatar.SetActive(true);
        }
        
        public override float GetItemSize () {
            return transform.Find ("ItemBg").renderer.bounds.size.y;
        }

        void InviteItemClick() {
            inviteData.Invite();
        }
        
        protected override void OnDestroy () {
            if (inviteData != null) {
                inviteData.userInfo.ItemUpdatedEvent -= ItemUpdatedListener;
            }
            inviteData = null;
            
            if (_itemButton != null) {
                _itemButton.OnClick -= InviteItemClick;
            }
            Destroy(_customTexture);
            base.OnDestroy ();
        }
    }
}
