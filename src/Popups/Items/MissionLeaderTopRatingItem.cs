/*
 * Top-of-list mission leader row: it skips the base field lookups, binds the name under its ribbon
 * and the stars field itself, and leaves place unset.
 */
using UnityEngine;

namespace Popups.Items
{
	public class MissionLeaderTopRatingItem : MissionLeaderRatingItem {

		public MissionLeaderTopRatingItem() {}

		protected override void InitContent(bool ignoreInstanceActions = false) {
			base.InitContent(true);
			_userName = base.transform.Find("Ribbon/UserName").gameObject.GetComponent<tk2dTextMesh>();
			_starsField = base.transform.Find("StarsField").gameObject.GetComponent<tk2dTextMesh>();
		}
	}
}
