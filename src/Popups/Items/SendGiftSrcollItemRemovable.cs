/*
 * Gift list row that starts in remove mode, showing the remove button instead of the select
 * switch.
 */
using UnityEngine;

namespace Popups.Items
{
	public class SendGiftSrcollItemRemovable : SendGiftScrollItem {
		public SendGiftSrcollItemRemovable() {}

		protected override void InitContent(bool ignoreInstanceActions) {
			base.InitContent(ignoreInstanceActions);
			EnableRemovableMode();
		}
	}
}
