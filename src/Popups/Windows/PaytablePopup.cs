/*
 * Builds a three-page paytable when the popup starts. Page 0 and page 1 get one row per nonzero
 * payout, cloned from template objects. Page 2 gets 25 mini grids, each showing one line pattern
 * on 3 rows by 5 reels. The template objects are then destroyed. Next and Prev buttons move
 * between pages, and every move after the first is sent to the tracker.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Popups.Data;
using Payments;

namespace Popups.Windows {
	public class PaytablePopup : BasePopup {

		private int _pageIndex;
		private GameObject[] _pages;
		private tk2dUIItem _nextPageButton;
		private tk2dUIItem _prevPageButton;

		private bool _canTrackSlider;

		void Start() {
			var page0 = transform.Find("Page_0");
			var page1 = transform.Find("Page_1");
			tk2dSprite iconSprite = null;

			// The paytable maps an icon key to an array of payouts. Index i shows the label "5 -
			// i", so i=0 gives "5" and i=2 gives "3".
			var paytable = PaymentManager.instance.currentPaytable;


			var hackDefaultViewReels = 5;
			foreach (var key in paytable.Keys) {
				iconSprite = null;
				// Keys with an IconPayment_ entry on page 0 use a vertical list. Other keys are
				// looked for as Icon_/Payment_ pairs on page 1.
				var payment = page0.Find("IconPayment_" + key);
				if (payment != null) {
					iconSprite = payment.Find("IconSprite").GetComponent<tk2dSprite>();
					var modelReel = payment.Find("Payment_0");
					for (var i = 0; i < paytable[key].Length; i++) {
						// Zero payouts are skipped, but i still sets the offset and label, so the
						// remaining rows keep their positions.
						if (paytable[key][i] == 0) {
							continue;
						}

						var reel = modelReel;
						if (i > 0) {
							// Rows after the first are copies of the template, each 0.45 times i
							// times the scale lower. For example, i=2 at scale 1 sits 0.9 below
							// it.
							reel = (Instantiate(modelReel.gameObject) as GameObject).transform;
							reel.parent = modelReel.parent;
							reel.gameObject.CloneGlobalPos(modelReel.gameObject, 0, -0.45f*i * reel.localScale.x);
						}
						reel.Find("AmountField").GetComponent<tk2dTextMesh>().text = (hackDefaultViewReels - i).ToString();
						reel.Find("ValueField").GetComponent<tk2dTextMesh>().text = "- " + paytable[key][i];
					}
				} else {
					payment = page1.Find("Content/Icon_" + key);
					if (payment != null) {
						var modelReel = page1.Find("Content/Payment_" + key);
						iconSprite = payment.GetComponent<tk2dSprite>();
						for (var i = 0; i < paytable[key].Length; i++) {
							if (paytable[key][i] == 0) {
								continue;
							}
							var reel = modelReel;
							if (i > 0) {
								reel = (Instantiate(modelReel.gameObject) as GameObject).transform;
								reel.parent = modelReel.parent;
								// On page 1 the copies step right by 1.5 times i, so i=2 sits 3.0
								// to the right of the template.
								reel.gameObject.CloneGlobalPos(modelReel.gameObject, 1.5f*i, 0);
							}
							reel.Find("AmountField").GetComponent<tk2dTextMesh>().text = (hackDefaultViewReels - i).ToString();

							if (key == 110) {
								reel.Find("ValueField").GetComponent<tk2dTextMesh>().text = paytable[key][i] + "\nspins";
							} else {
								reel.Find("ValueField").GetComponent<tk2dTextMesh>().text = paytable[key][i].ToString();
							}
						}
					}
				}

				if (iconSprite != null) {
					GlobalResScript.instance.currentSlotRes.SetIconSprite(iconSprite, key);
				}
			}


			// Each entry gives the row (0 top, 1 middle, 2 bottom) used on each of the 5 reels.
			// The empty new int[5] is therefore all top row.
			var combinations = new List<int[]>();
			combinations.Add(new int[] {1, 1, 1, 1, 1});
			combinations.Add(new int[] {2, 2, 2, 2, 2});
			combinations.Add(new int[5]);
			combinations.Add(new int[] {0, 1, 2, 1, 0});
			combinations.Add(new int[] {2, 1, 0, 1, 2});
			combinations.Add(new int[] {1, 0, 0, 0, 1});
			combinations.Add(new int[] {1, 2, 2, 2, 1});
			combinations.Add(new int[] {0, 0, 1, 2, 2});
			combinations.Add(new int[] {2, 2, 1, 0, 0});
			combinations.Add(new int[] {1, 0, 1, 2, 1});
			combinations.Add(new int[] {1, 2, 1, 0, 1});
			combinations.Add(new int[] {0, 1, 1, 1, 0});
			combinations.Add(new int[] {2, 1, 1, 1, 2});
			combinations.Add(new int[] {0, 1, 0, 1, 0});
			combinations.Add(new int[] {2, 1, 2, 1, 2});
			combinations.Add(new int[] {1, 1, 0, 1, 1});
			combinations.Add(new int[] {1, 1, 2, 1, 1});
			combinations.Add(new int[] {0, 0, 2, 0, 0});
			combinations.Add(new int[] {2, 2, 0, 2, 2});
			combinations.Add(new int[] {0, 2, 2, 2, 0});
			combinations.Add(new int[] {2, 0, 0, 0, 2});
			combinations.Add(new int[] {1, 2, 0, 2, 1});
			combinations.Add(new int[] {1, 0, 2, 0, 1});
			combinations.Add(new int[] {0, 2, 0, 2, 0});
			combinations.Add(new int[] {2, 0, 2, 0, 2});

			var combinationModel = transform.Find("Page_2/GameObject/CombinationPrefab").gameObject;
			var reelOff = transform.Find("Page_2/CellOff").gameObject;
			var reelOn = transform.Find("Page_2/CellOn").gameObject;
			var basePos = new Vector2(combinationModel.transform.position.x, combinationModel.transform.position.y);
			for (var i = 0; i < 25; i++) {
				var combObject = combinationModel.CloneGameObject();
				combObject.transform.parent = combinationModel.transform.parent;
				combObject.name = "Line" + (i + 1);
				combObject.transform.Find("LineNumber").GetComponent<tk2dTextMesh>().text = (i + 1).ToString();
				// The lines are laid out 5 per row, 1.7 apart horizontally and 0.8 apart
				// vertically. For example, i=7 lands in column 2, row 1, at base x+3.4, y-0.8.
				combObject.SetGlobalPosTo(basePos.x + (i % 5) * 1.7f, basePos.y - Mathf.FloorToInt(i / 5f) * 0.8f, 0, ModifyConstants.XY);

				for (var j = 0; j < 3; j++) {
					for (var k = 0; k < 5; k++) {
						// A cell uses the "on" template when this line's row on reel k equals j.
						var model = (combinations[i][k] == j) ? reelOn : reelOff;
						Debug.Log("Selected to clone: " + model.name);
						var reel = model.CloneGameObject();
						reel.transform.parent = combObject.transform;
						// Cell x runs from -0.44 to 0.44 in steps of 0.22 across the reels. Cell y
						// runs from 0.22 (row 0) to -0.22 (row 2).
						reel.SetLocalPosTo(-0.44f + k * 0.22f, 0.22f - j * 0.22f);
					}
				}
			}

			// The templates are destroyed only after all the clones have been made from them.
			Destroy(reelOff);
			Destroy(reelOn);
			Destroy(combinationModel);

			_pageIndex = 0;
			_pages = new GameObject[3];
			for (var i = 0; i < _pages.Length; i++) {
				_pages[i] = transform.Find("Page_" + i).gameObject;
				_pages[i].SetActive(false);
			}

			_nextPageButton = transform.Find("NextPageButton").GetComponent<tk2dUIItem>();
			_nextPageButton.OnClick += NextButtonClick;
			_prevPageButton = transform.Find("PrevPageButton").GetComponent<tk2dUIItem>();
			_prevPageButton.OnClick += PrevButtonClick;

			// Starting from index 1 and going back opens page 0, hides Prev and shows Next. This
			// happens while _canTrackSlider is still false, so the opening move is not tracked.
			_pageIndex = 1;
			PrevButtonClick();

			_canTrackSlider = true;
			TrackersModel.Instance.DoTrack(new TrackParamsVO("slot:pay_table:open", "slot", null));
		}

		private void NextButtonClick() {
			SoundManager.Instance.playSfx("popupDefaultShow");
			// The page changes only if a later page exists. The Next button is hidden once the
			// last page (index 2) is reached.
			if (_pageIndex < _pages.Length - 1) {
				if (_canTrackSlider) {
					TrackersModel.Instance.DoSimpleTrack("slot:pay_table:slider", new Hashtable() {
						{"page_new", _pageIndex + 1},
						{"page_old", _pageIndex},
						{"direction", "right"},
					}, "slot");
				}
				OpenPage(_pageIndex + 1);
			}
			if (_pageIndex == _pages.Length - 1) {
				_nextPageButton.gameObject.SetActive(false);
			}
			_prevPageButton.gameObject.SetActive(true);
		}

		private void PrevButtonClick() {
			SoundManager.Instance.playSfx("popupDefaultShow");
			if (_pageIndex > 0) {
				if (_canTrackSlider) {
					TrackersModel.Instance.DoSimpleTrack("slot:pay_table:slider", new Hashtable() {
						{"page_new", _pageIndex - 1},
						{"page_old", _pageIndex},
						{"direction", "left"},
					}, "slot");
				}
				OpenPage(_pageIndex - 1);
			}
			if (_pageIndex == 0) {
				_prevPageButton.gameObject.SetActive(false);
			}
			_nextPageButton.gameObject.SetActive(true);
		}

		/// <summary>
		/// Hides the current page and then shows the target page. Both indexes must lie within
		/// _pages.
		/// </summary>
		private void OpenPage(int pageIndex) {
			_pages[_pageIndex].SetActive(false);
			_pageIndex = pageIndex;
			_pages[_pageIndex].SetActive(true);
		}

		protected override void OnDestroy() {
			// _nextPageButton is null when Start never ran. In that case there is nothing to
			// unhook, and no close event is tracked.
			if (_nextPageButton != null) {
				_nextPageButton.OnClick -= NextButtonClick;
				_prevPageButton.OnClick -= PrevButtonClick;

				TrackersModel.Instance.DoSimpleTrack("slot:pay_table:close", null, "slot");
			}
			base.OnDestroy();
		}

		public override void InitPopupContent(PopupData popupData) {
			base.InitPopupContent(popupData);

			InitCustomCloseItem(transform.Find("CloseButton").GetComponent<tk2dUIItem>());
		}
	}
}
