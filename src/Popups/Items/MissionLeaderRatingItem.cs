/*
 * Fills one mission leaderboard row with the rated value in the stars field, an optional place,
 * the name and the avatar. SetData resets the avatar and fills the fields, and a row whose user is
 * not ready shows a placeholder. A missing avatar is awaited through the user's ItemUpdatedEvent
 * and then loaded into this row's own texture.
 */
using Ratings;
using UnityEngine;

namespace Popups.Items
{
	public class MissionLeaderRatingItem : CommonRatingItem {
		protected tk2dTextMesh _userName;
		protected tk2dTextMesh _placeField;
		protected tk2dTextMesh _starsField;
		protected GameObject _avatar;
		/// <summary>
		/// Shared by every row of this class, taken once from the first row's material.
		/// </summary>
		private static Texture2D _defaultTexture = null;
		protected Texture2D _customTexture;

		public MissionLeaderRatingItem() {}

		protected override void InitContent(bool ignoreInstanceActions = false) {
			base.InitContent(ignoreInstanceActions);
			_avatar = base.transform.Find("UserAvatar").gameObject;
			if (_defaultTexture == null) {
				_defaultTexture = _avatar.renderer.material.GetTexture("_MainTex") as Texture2D;
			}
			_customTexture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
			// With true, the text field lookups are left to a subclass.
			if (ignoreInstanceActions) {
				return;
			}
			_userName = base.transform.Find("UserName").gameObject.GetComponent<tk2dTextMesh>();
			_starsField = base.transform.Find("StarsField").gameObject.GetComponent<tk2dTextMesh>();
			_placeField = base.transform.Find("PlaceField").gameObject.GetComponent<tk2dTextMesh>();
		}

		public override void SetData(object data) {
			// Unsubscribe from the old entry first, since the same row can be bound to new data.
			if (pRatingItem != null) {
				pRatingItem.userInfo.ItemUpdatedEvent -= AvatarHandler;
			}
			base.SetData(data);
			// Resetting to the default keeps a recycled row from showing the previous user's
			// avatar.
			_avatar.renderer.material.SetTexture("_MainTex", _defaultTexture);
			_starsField.text = pRatingItem.rateValue.ToString();
			if (_placeField != null) {
				_placeField.text = pRatingItem.place.ToString();
			}
			
			if (pRatingItem.userInfo.Ready) {
				_userName.text = pRatingItem.DisplayName;
				TryUpdateAvatar();
			} else {
				_userName.text = "loading...";
			}
		}

		private void TryUpdateAvatar() {
			if (pRatingItem != null) {
				if (MainScript.instance.userManager.LoadAvatarToTexture(_customTexture, pRatingItem.userInfo.userId)) {
					_avatar.renderer.material.SetTexture("_MainTex", _customTexture);
				} else {
					pRatingItem.userInfo.ItemUpdatedEvent -= AvatarHandler;
					pRatingItem.userInfo.ItemUpdatedEvent += AvatarHandler;
				}
			}
		}

		private void AvatarHandler(UserData.UserInfo userInfo) {
			// Ignores updates until the avatar is cached; after loading it, the handler removes
			// itself.
			if (userInfo == pRatingItem.userInfo && userInfo.avatarInCache) {
				MainScript.instance.userManager.LoadAvatarToTexture(_customTexture, pRatingItem.userInfo.userId);
				_avatar.renderer.material.SetTexture("_MainTex", _customTexture);
				pRatingItem.userInfo.ItemUpdatedEvent -= AvatarHandler;
			}
		}

		protected override void RefreshRatingItem() {
			_userName.text = pRatingItem.DisplayName;
			TryUpdateAvatar();
		}

		protected override void OnDestroy() {
			if (pRatingItem != null) {
				pRatingItem.userInfo.ItemUpdatedEvent -= AvatarHandler;
			}
			// Frees the runtime texture made in InitContent.
			Destroy(_customTexture);
			base.OnDestroy();
		}

		public override float GetItemSize() {
			return base.transform.Find("OverAvatar").renderer.bounds.size.x * 1.1f;
		}
	}
}
