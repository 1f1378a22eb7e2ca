/*
 * Celebrates a large slot win. It picks the big, huge or mega sprite from the win rate, tracks the
 * win, pulses the sprite with chained tweens and then closes itself. Close also clears the slot
 * data's HasBigWin flag.
 */
using UnityEngine;
using System.Collections;
using Popups.Data;
using Holoville.HOTween;

namespace Popups.Windows
{
	public class BigWinPopup : SingleTextValuePopup {
		private const string BIG_WIN = "big-win";
		private const string HUGE_WIN = "huge-win";
		private const string MEGA_WIN = "mega-win";
		private const float NUM_ITERATION = 6.0f;
		private float _numIteration;
		private tk2dSprite _winSprite;

		public BigWinPopup() {}

		public override void InitPopupContent(PopupData popupData) {
			base.InitPopupContent(popupData);
			SoundManager.Instance.playSfx("bigWin", 1f, SoundInterruptType.DontCare);
			_winSprite = base.transform.FindChild("big_win").GetComponent<tk2dSprite>();
			string winType = "big";
			float winMoneyRate = (popupData as BigWinPopupData).amount;
			// Above 10 is mega, above 7 up to 10 is huge, and 7 or less keeps big; e.g. 8.5 shows
			// huge.
			if (winMoneyRate > 10.0f) {
				_winSprite.SetSprite(MEGA_WIN);
				winType = "mega";
			} else if (winMoneyRate > 7.0f) {
				_winSprite.SetSprite(HUGE_WIN);
				winType = "huge";
			}
			TrackersModel.Instance.DoSimpleTrack("slot:emotion", new Hashtable { { "type", winType }, { "total_win_rate", winMoneyRate }, { "win_amount", (popupData as BigWinPopupData).winAmount} }, "slot");
			_winSprite.Build();
			_winSprite.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
			HOTween.To(_winSprite.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).OnComplete(SmallWin));
			_numIteration = 0;
		}

		private void SmallWin() {
			// The sprite grows in 0.5 s, then SmallWin and BigWin alternate six times at 0.3 s
			// each way, then a final 0.3 s shrink to zero: 4.4 s in all.
			if (_numIteration != NUM_ITERATION) {
				HOTween.To(_winSprite.transform, 0.3f, new TweenParms().Prop("localScale", new Vector3(0.7f, 0.7f, 1f)).OnComplete(BigWin));
			} else {
				HOTween.To(_winSprite.transform, 0.3f, new TweenParms().Prop("localScale", new Vector3(0f, 0f, 1f)).OnComplete(Close));
			}
			++_numIteration;
		}

		private void BigWin() {
			HOTween.To(_winSprite.transform, 0.3f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).OnComplete(SmallWin));
		}

		private void Close() {
			CloseItemClickHandler();
			MainScript.gameData.slotData.HasBigWin = false;
		}

		protected override void OnDestroy() {
			// Stops pending tweens so their callbacks do not run on a destroyed popup.
			HOTween.Kill(_winSprite.transform);
			base.OnDestroy();
		}
	}
}
