/*
 * Shows the flash sale offer with a 30-second countdown drawn as a ring of 16 sectors.
 * InitPopupContent fills price, result amount, crossed-out base amount and gift text from the
 * first payment item. It clones one template sector into 16 rotated, coloured copies, then starts
 * a ticker that drives TickTimeHandler. Each tick may dim the oldest lit sector and count down a
 * second against real time, and at zero the popup closes itself. Destroying it reports the flash
 * offer as displayed and unhooks the buy button.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Popups.Windows
{
	public class OfferFlashSalePopup : BasePersonalOfferPopup
	{
		private tk2dUIItem buyBtn;

		/// <summary>
		/// Sectors still lit, oldest first; the tick handler removes from the front as each one is
		/// dimmed.
		/// </summary>
		private List<Transform> _timerSectors;

		/// <summary>
		/// Whole seconds still shown, counted down from _initialTimeLeft.
		/// </summary>
		private int _timeLeft;

		private int _initialTimeLeft = 30;

		private tk2dTextMesh _timeLeftText;

		private TimeTickerUtility _localTimer;

		/// <summary>
		/// Real-time deadline for dimming the next sector, advanced by _timePerSector each time.
		/// </summary>
		private float _disableSectorTime;

		/// <summary>
		/// Real-time deadline for the next one-second step.
		/// </summary>
		private float _secondChangeTime;

		private float _timePerSector;

		/// <summary>
		/// One colour per sector by clone index; the loop below reads indexes 0 to 15, so 16
		/// entries are needed.
		/// </summary>
		private Color[] _sectorsColor = new Color[16]
		{
			new Color(0.4f, 0.4f, 0.4f),
			new Color(0.6f, 0.6f, 0.6f),
			new Color(0.8f, 0.8f, 0.8f),
			new Color(0.13725491f, 0.94509804f, 0.30980393f),
			new Color(0.35686275f, 0.94509804f, 0.14117648f),
			new Color(0.65882355f, 0.9411765f, 0.15686275f),
			new Color(0.8156863f, 0.9490196f, 0.18431373f),
			new Color(0.8352941f, 0.89411765f, 0.14117648f),
			new Color(0.92941177f, 0.8f, 0.15686275f),
			new Color(0.9254902f, 0.68235296f, 0.22352941f),
			new Color(0.91764706f, 0.5176471f, 0.17254902f),
			new Color(0.9098039f, 0.46666667f, 0.14901961f),
			new Color(0.9764706f, 0.22745098f, 0.023529412f),
			new Color(1f, 0.19607843f, 0.019607844f),
			new Color(0.80784315f, 0.1254902f, 0.15294118f),
			new Color(0.7254902f, 0.011764706f, 0.03529412f)
		};

		public OfferFlashSalePopup()
		{
		}

		public override void InitPopupContent(Popups.Data.PopupData popupData)
		{
			base.InitPopupContent(popupData);
			GetTf("Offer1/Texts/textPrice").text = "$" + _currentPaymentItems[0].price;
			SetPriceTextField(GetTf("Offer1/Texts/textResultAmount"), _currentPaymentItems[0].totalAmount);
			tk2dTextMesh baseAmountText = GetTf("Offer1/Texts/textBaseAmount");
			tk2dSlicedSprite crossLine = base.transform.Find("Offer1/Static/CrossTextLine").GetComponent<tk2dSlicedSprite>();
			SetPriceTextField(baseAmountText, _currentPaymentItems[0].baseAmount);
			CrossOutText(baseAmountText, crossLine);
			GetTf("Offer1/PromoLabel/PromoDiscount/discountValue").text = _currentPaymentItems[0].giftString;
			buyBtn = base.transform.Find("Offer1/BuyButton").GetComponent<tk2dUIItem>();
			buyBtn.OnClick += BuyButtonClick;
			_timerSectors = new List<Transform>();
			// Sector0 serves as the template and stays first in the list; its sprites take colour
			// 0.
			Transform templateSector = base.transform.Find("Offer1/Static/TimerBackUp/TimerSectors/Sector0");
			tk2dSprite[] sectorSprites = templateSector.GetComponentsInChildren<tk2dSprite>();
			foreach (tk2dSprite sprite in sectorSprites)
			{
				sprite.color = _sectorsColor[0];
			}
			_timerSectors.Add(templateSector);
			// Each clone is turned a further 22.5 degrees, so 16 sectors cover 360 degrees; e.g. j
			// = 4 sits 90 degrees from the template.
			for (int j = 1; j < 16; j++)
			{
				Transform sector = GOUtils.CloneGameObject(templateSector.gameObject, templateSector.position.x, templateSector.position.y, templateSector.position.z, false).transform;
				// The clone is created at the template's position, then moved under the same
				// parent so the ring shares one holder.
				sector.parent = templateSector.parent;
				Quaternion rotation = sector.rotation;
				Vector3 eulerAngles = rotation.eulerAngles;
				eulerAngles.z = templateSector.rotation.eulerAngles.z - 22.5f * j;
				rotation.eulerAngles = eulerAngles;
				sector.rotation = rotation;
				sectorSprites = sector.GetComponentsInChildren<tk2dSprite>();
				foreach (tk2dSprite sprite in sectorSprites)
				{
					sprite.color = _sectorsColor[j];
				}
				_timerSectors.Add(sector);
			}
			_timeLeftText = GetTf("Offer1/Texts/textTimer");
			_timeLeftText.color = _sectorsColor[0];
			_timeLeftText.text = _initialTimeLeft.ToString();
			_timeLeft = _initialTimeLeft;
			// Spreading 30 seconds over 16 sectors gives 1.875 seconds each, so the last sector
			// goes out at 30 seconds, as the count reaches zero.
			_timePerSector = 1.875f;
			// Deadlines use realtimeSinceStartup, so the countdown follows wall time regardless of
			// Time.timeScale.
			_disableSectorTime = Time.realtimeSinceStartup + _timePerSector;
			_secondChangeTime = Time.realtimeSinceStartup + 1f;
			_localTimer = base.gameObject.AddComponent<TimeTickerUtility>();
			_localTimer.InitTicker(false);
			_localTimer.AddTickCallback(TickTimeHandler);
			_localTimer.StartTick(0.3f);
		}

		private void TickTimeHandler(int count)
		{
			// At most one sector and one second are consumed per tick; the deadlines advance by
			// fixed steps, so lag is caught up over following ticks. Once every sector is dimmed
			// only the seconds go on.
			if (_timerSectors.Count > 0 && Time.realtimeSinceStartup > _disableSectorTime)
			{
				// The text takes the dimmed sector's colour while keeping its own alpha, then the
				// sector itself drops to alpha 0.4.
				_timerSectors[0].Find("SectorGlow").gameObject.SetActive(false);
				tk2dSprite sectorSprite = _timerSectors[0].Find("SectorSprite").GetComponent<tk2dSprite>();
				Color sectorColor = sectorSprite.color;
				Color textColor = _timeLeftText.color;
				textColor.r = sectorColor.r;
				textColor.g = sectorColor.g;
				textColor.b = sectorColor.b;
				_timeLeftText.color = textColor;
				sectorColor.a = 0.4f;
				sectorSprite.color = sectorColor;
				_timerSectors.RemoveAt(0);
				_disableSectorTime += _timePerSector;
			}
			if (Time.realtimeSinceStartup > _secondChangeTime)
			{
				_secondChangeTime += 1f;
				_timeLeft--;
				_timeLeftText.text = _timeLeft.ToString();
				if (_timeLeft == 0)
				{
					// Stops the ticker before closing so no later tick runs against the closed
					// popup.
					_localTimer.StopTick();
					CloseItemClickHandler();
				}
			}
		}

		private void BuyButtonClick()
		{
			BuyItem(_currentPaymentItems[0]);
		}

		protected override void OnDestroy()
		{
			// Reports the offer as shown whenever a promo was set, whether the countdown ended or
			// the window was closed earlier.
			if (_currentPromo != null)
			{
				_currentPromo.FlashOfferDisplayed();
			}
			if (buyBtn != null)
			{
				buyBtn.OnClick -= BuyButtonClick;
			}
			base.OnDestroy();
		}
	}
}
