/*
 * Base scroll row for rating lists: it keeps the bound rating entry and, once content is
 * initialised, calls RefreshRatingItem whenever the user manager reports a change to that entry's
 * user.
 */
namespace Popups.Items
{
	public class CommonRatingItem : ContainerUtils.ScrollItemH {
		protected Ratings.RatingItem pRatingItem;

		public CommonRatingItem() {}

		protected override void InitContent(bool ignoreInstanceActions = false) {
			base.InitContent(ignoreInstanceActions);
			MainScript.instance.userManager.ItemUpdatedEvent += ItemUpdatedHandler;
		}

		public override void SetData(object data) {
			base.SetData(data);
			pRatingItem = data as Ratings.RatingItem;
		}

		private void ItemUpdatedHandler(UserData.UserInfo updatedItem) {
			// Compared by reference, so only changes to this row's own user object redraw it.
			if (updatedItem == pRatingItem.userInfo) {
				RefreshRatingItem();
			}
		}

		protected virtual void RefreshRatingItem() {}

		protected override void OnDestroy() {
			if (ContentInitiated) {
				MainScript.instance.userManager.ItemUpdatedEvent -= ItemUpdatedHandler;
			}
			base.OnDestroy();
		}

	}
}
