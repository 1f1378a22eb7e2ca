/*
 * Top-of-list variant of the game leader row that takes its name field from under a ribbon and
 * shows the level with a prefix.
 */
using UnityEngine;

namespace Popups.Items
{
	public class GameLeaderTopRatingItem : GameLeaderRatingItem {

		public GameLeaderTopRatingItem() {}

		protected override void InitContent(bool ignoreInstanceActions = false) {
			base.InitContent(true);
			_userName = base.transform.Find("Ribbon/UserName").gameObject.GetComponent<tk2dTextMesh>();
			_levelField = base.transform.Find("LevelField").gameObject.GetComponent<tk2dTextMesh>();
		}

		public override void SetData(object data) {
			base.SetData(data);
			// Runs after the base has written the plain level, so 12 becomes "Lvl. 12".
			_levelField.text = "Lvl. " + _levelField.text;
		}

	}
}
