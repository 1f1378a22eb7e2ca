/*
 * Asks the player to rate the game, with Rate, Later and Close options. It records which choice
 * ended the popup. The flags set by the button handlers decide, in OnDestroy, whether a "later"
 * event is sent and whether its source was the Later button or the close button.
 */
using UnityEngine;
using System.Collections;
using Popups.Data;

namespace Popups.Windows {
	public class RateUsPopup : BasePopup {

		private tk2dUIItem _rateButton;
		private tk2dUIItem _laterButton;
		private bool _laterClick;
		private bool _rateClick;

		public override void InitPopupContent(PopupData popupData) {
			base.InitPopupContent(popupData);

			InitCustomCloseItem(transform.Find("CloseButton").GetComponent<tk2dUIItem>());

			_laterButton = transform.Find("LaterButton").GetComponent<tk2dUIItem>();
			_rateButton = transform.Find("RateButton").GetComponent<tk2dUIItem>();

			_laterButton.OnClick += LaterButtonClick;
			_rateButton.OnClick += RateButtonClick;

			TrackersModel.Instance.DoSimpleTrack("rateus:popup:open", null, "lobby");
			
			// The flags are reset here so that only clicks in this showing count.
			_laterClick = false;
			_rateClick = false;
		}
		
		private void LaterButtonClick(){
			SoundManager.Instance.playSfx("click");
			_laterClick = true;
			CloseItemClickHandler();
		}
		
		private void RateButtonClick(){
			_rateClick = true;
			TrackersModel.Instance.DoSimpleTrack("rateus:popup:rate", null,  "lobby");
			SoundManager.Instance.playSfx("click");
			// Opens the store page and then closes the popup. _rateClick was set above, so
			// OnDestroy skips the "later" event.
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.slotsapp");
			CloseItemClickHandler();
		}

		protected override void OnDestroy() {
			// The null check skips teardown when InitPopupContent never ran. Any ending other than
			// Rate is tracked, with a source of "later" or "close".
			if (_laterButton != null) {
				if(!_rateClick){
					TrackersModel.Instance.DoSimpleTrack("rateus:popup:later", new Hashtable(){
						{"source", (_laterClick)?"later":"close"},
					}, "lobby");
				}
			
				_laterButton.OnClick -= LaterButtonClick;
				_rateButton.OnClick -= RateButtonClick;
			}
			base.OnDestroy();
		}
	}
}
