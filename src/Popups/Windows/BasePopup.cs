/*
 * Base for popup windows: it stores the popup data, lets a close button or a timed coroutine call
 * the closedHandler delegate, and holds back auto close until one second after InitPopupContent.
 */
using UnityEngine;
using System.Collections;
using Popups.Data;

namespace Popups.Windows
{
	public class BasePopup : AdvancedMonoBehaviour {
		public delegate void PopupClosedHandler();
		private const float AUTO_CLOSE_TIME_LIMIT = 1f;

		public bool useBackground;
		public bool useDefaultCloseButton;
		public bool useAutoClose;
		public string defaultTitle;

		protected tk2dUIItem _customCloseButton;
		public PopupClosedHandler closedHandler;
		public PopupData popupData;
		private float _canCloseTime;

		public bool canAutoClose {
			get {
				// For example, init at 12.0 s of realtime allows auto close only after 13.0 s;
				// realtime ignores time scale.
				return useAutoClose && Time.realtimeSinceStartup > _canCloseTime;
			}
		}

		public virtual void InitPopupContent(PopupData popupData) {
			this.popupData = popupData;
			_canCloseTime = Time.realtimeSinceStartup + AUTO_CLOSE_TIME_LIMIT;
		}

		public virtual void PopupCompletelyOpened() {}

		protected virtual void InitCustomCloseItem(tk2dUIItem closeButtonItem) {
			_customCloseButton = closeButtonItem;
			_customCloseButton.OnClick += CloseItemClickHandler;
		}

		protected virtual void CloseItemClickHandler() {
			if (closedHandler != null) {
				closedHandler();
			}
		}

		protected override void OnDestroy() {
			if (_customCloseButton != null) {
				_customCloseButton.OnClick -= CloseItemClickHandler;
				_customCloseButton = null;
			}
			StopCoroutine("AutoCloseCoroutine");
			base.OnDestroy();
		}

		protected void AutoCloseAfterSeconds(float seconds) {
			// Started by name so that OnDestroy can stop it with the string overload of
			// StopCoroutine.
			StartCoroutine("AutoCloseCoroutine", seconds);
		}

		private IEnumerator AutoCloseCoroutine(float seconds) {
			// With zero or negative seconds the close runs at once, inside the StartCoroutine
			// call.
			if (seconds > 0f) {
				yield return new WaitForSeconds(seconds);
			}

			CloseItemClickHandler();
		}
	}
}
