/*
 * Shows a bonus game win by driving a counter into the WonAmount text mesh, and closes when the
 * action button is clicked.
 */
using UnityEngine;
using Popups.Data;

namespace Popups.Windows
{
	public class BonusGameWinPopup : SingleTextValuePopup {
		private BaseCounter _winCounter;
		private BaseCounterTextFieldController _winController;

		public BonusGameWinPopup() {}

		public override void InitPopupContent(PopupData popupData) {
			base.InitPopupContent(popupData);
			// The counter and its text controller are added at runtime, one pair per popup.
			_winCounter = gameObject.AddComponent<BaseCounter>();
			_winController = gameObject.AddComponent<BaseCounterTextFieldController>();
			_winController.Init(_winCounter, GetTextField().gameObject.GetComponent<tk2dTextMesh>());
			transform.FindChild("PopupActionButton").GetComponent<tk2dUIItem>().OnClick += CloseItemClickHandler;
			_winController.SetValue((popupData as SingleValuePopupData).amount, true);
		}

		protected override Transform GetTextField() {
			return transform.Find("WonAmount");
		}

		protected override void OnDestroy() {
			// Looks the button up again to remove the handler added in InitPopupContent.
			transform.FindChild("PopupActionButton").GetComponent<tk2dUIItem>().OnClick -= CloseItemClickHandler;
			base.OnDestroy();
		}
	}
}
