/*
 * Shows one received gift, with the sender's name, the amount and type, and an avatar, as a row in
 * a vertical scroll list. InitContent finds child objects and makes a per-item texture, and
 * SetData fills them each time the row gets new data. If the avatar is not ready yet, the row
 * listens to the friend's ItemUpdatedEvent and swaps the picture in once it is. OnDestroy removes
 * the listener and the button handler and frees the texture.
 */
using UnityEngine;

namespace Popups.Items {
    public class FriendScrollItem : ContainerUtils.ScrollItemV {
        protected Friends.ReceivedGiftItemData giftData;
        
        /// <summary>
        /// A static field shared by all rows. It holds the avatar material's starting texture,
        /// taken from the first row to initialize, and is used as the placeholder.
        /// </summary>
        private static Texture2D _defaultTexture;
        
        private tk2dTextMesh _userName;
        private tk2dTextMesh _giftDetails;

        private tk2dUIItem _itemButton;

        private GameObject _avatar;
        private Texture2D _customTexture;
        
        protected override void InitContent(bool ignoreInstanceActions = false) {
            base.InitContent(ignoreInstanceActions);
            
            _userName = transform.Find("UserName").GetComponent<tk2dTextMesh>();
            _giftDetails = transform.Find("ActionHint").GetComponent<tk2dTextMesh>();
            
            _itemButton = transform.Find("ItemButton").GetComponent<tk2dUIItem>();

            _avatar = transform.Find("Avatar/UserAvatar").gameObject;

            if (_defaultTexture == null) {
                _defaultTexture = _avatar.renderer.material.GetTexture("_MainTex") as Texture2D;
            }
            // A 0x0 texture that LoadAvatarToTexture fills. It is owned by this row and destroyed
            // in OnDestroy.
            _customTexture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
            
            _itemButton.OnClick += CollectItemClick;
        }

        public override void SetData (object data ) {
            base.SetData(data);

            // Before switching data, the listener on the previous friend is removed, so a late
            // avatar for that friend cannot overwrite this row.
            if (giftData != null) {
                giftData.friend.ItemUpdatedEvent -= ItemUpdatedListener;
            }

            // The placeholder goes back first so the previous friend's picture never shows while
            // the new one loads.
            _avatar.renderer.material.SetTexture("_MainTex", _defaultTexture);
            
            giftData = data as Friends.ReceivedGiftItemData;
            _userName.text = giftData.DisplayName;
            // Sets the mesh capacity to the full string length so a long name is not cut short.
            _userName.maxChars = _userName.text.Length;

            _giftDetails.text = giftData.amount + " " + giftData.type;

            // If LoadAvatarToTexture returns true, the avatar is already available. If it returns
            // false, the row waits for an update event.
            if (MainScript.instance.userManager.LoadAvatarToTexture(_customTexture, giftData.friend.userId)) {
                _avatar.renderer.material.SetTexture("_MainTex", _customTexture);
            }
            else {
                giftData.friend.ItemUpdatedEvent += ItemUpdatedListener;
            }
        }

        private void ItemUpdatedListener(UserData.UserInfo infoItem) {
            // Only reacts when the event is for this friend and the avatar is now cached. The
            // listener then removes itself, so it fires at most once per wait.
            if (infoItem.userId == giftData.friend.userId && giftData.friend.avatarInCache) {
                MainScript.instance.userManager.LoadAvatarToTexture(_customTexture, giftData.friend.userId);
                _avatar.renderer.material.SetTexture("_MainTex", _customTexture);
                giftData.friend.ItemUpdatedEvent -= ItemUpdatedListener;
            }
        }
        private void TryUpdateAvatar() {
            _avatar.SetActive(true);
        }
        
        public override float GetItemSize () {
            // The row height is the world-space height of the ItemBg child's renderer.
            return transform.Find ("ItemBg").renderer.bounds.size.y;
        }

        void CollectItemClick() {
            giftData.Collect();
        }
        
        protected override void OnDestroy () {
            if (giftData != null) {
                giftData.friend.ItemUpdatedEvent -= ItemUpdatedListener;
            }
            giftData = null;
            
            if (_itemButton != null) {
                _itemButton.OnClick -= CollectItemClick;
            }
            Destroy(_customTexture);
            base.OnDestroy ();
        }
    }
}
