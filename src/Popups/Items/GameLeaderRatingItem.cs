/*
 * Fills one game leaderboard row with level, optional place, name and avatar. SetData reads a
 * Ratings.RatingItem, and a name that is not yet ready shows a placeholder until the inherited
 * refresh redraws it. The avatar goes into a per-row texture when the user manager can load it;
 * otherwise the row waits on that user's ItemUpdatedEvent.
 */
using Ratings;
using UnityEngine;

namespace Popups.Items
{
	public class GameLeaderRatingItem : CommonRatingItem {
		protected tk2dTextMesh _userName;
		protected tk2dTextMesh _levelField;
		protected tk2dTextMesh _placeField;
		protected GameObject _avatar;
		protected Texture2D _customTexture;
		/// <summary>
		/// Static, so one copy serves all rows of this class and its subclasses; it is captured
		/// from the first row's material and used to reset recycled rows.
		/// </summary>
		private static Texture2D _defaultTexture = null;

		public GameLeaderRatingItem() {}

		protected override void InitContent(bool ignoreInstanceActions = false) {
			base.InitContent(ignoreInstanceActions);
			_avatar = base.transform.Find("UserAvatar").gameObject;
			if (_defaultTexture == null) {
				_defaultTexture = _avatar.renderer.material.GetTexture("_MainTex") as Texture2D;
			}
			_customTexture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
			// Subclasses pass true to bind their own text fields, and _placeField then stays null.
			if (ignoreInstanceActions) {
				return;
			}
			_userName = base.transform.Find("UserName").gameObject.GetComponent<tk2dTextMesh>();
			_levelField = base.transform.Find("LevelField").gameObject.GetComponent<tk2dTextMesh>();
			_placeField = base.transform.Find("PlaceField").gameObject.GetComponent<tk2dTextMesh>();
		}

		public override void SetData(object data) {
			// Drops the previous user's avatar listener before the entry is replaced.
			if (pRatingItem != null) {
				pRatingItem.userInfo.ItemUpdatedEvent -= AvatarHandler;
			}
			base.SetData(data);
			_avatar.renderer.material.SetTexture("_MainTex", _defaultTexture);
			_levelField.text = pRatingItem.level.ToString();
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
					// Removing before adding keeps exactly one subscription however often this
					// runs.
					pRatingItem.userInfo.ItemUpdatedEvent -= AvatarHandler;
					pRatingItem.userInfo.ItemUpdatedEvent += AvatarHandler;
				}
			}
		}

		private void AvatarHandler(UserData.UserInfo userInfo) {
			// Acts only once the avatar is cached, then unsubscribes.
			if (userInfo == pRatingItem.userInfo && userInfo.avatarInCache) {
				MainScript.instance.userManager.LoadAvatarToTexture(_customTexture, pRatingItem.userInfo.userId);
				_avatar.renderer.material.SetTexture("_MainTex", _customTexture);
				pRatingItem.userInfo.ItemUpdatedEvent -= AvatarHandler;
			}
		}

		protected override void RefreshRatingItem() {
			base.RefreshRatingItem();
			_userName.text = pRatingItem.DisplayName;
			TryUpdateAvatar();
		}

		protected override void OnDestroy() {
			if (pRatingItem != null) {
				pRatingItem.userInfo.ItemUpdatedEvent -= AvatarHandler;
			}
			Destroy(_customTexture);
			base.OnDestroy();
		}

		public override float GetItemSize() {
			// Frame width plus 10%, e.g. a frame 2.0 wide gives 2.2.
			return base.transform.Find("OverAvatar").renderer.bounds.size.x * 1.1f;
		}
	}
}
