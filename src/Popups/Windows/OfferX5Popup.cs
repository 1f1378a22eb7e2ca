/*
 * Fills the x5 offer window from the first payment item. Its price goes on the buy button title,
 * and the result amount is shown beside the base amount, which is crossed out by a line sprite. A
 * buy click purchases the item, and the handler is removed on destroy.
 */
namespace Popups.Windows
{
	public class OfferX5Popup : BasePersonalOfferPopup
	{
		private tk2dUIItem buyBtn;

		public OfferX5Popup()
		{
		}

		public override void InitPopupContent(Popups.Data.PopupData popupData)
		{
			base.InitPopupContent(popupData);
			GetTf("Offer1/BuyButton/_0_title").text = "$" + _currentPaymentItems[0].price;
			SetPriceTextField(GetTf("Offer1/Texts/textResultAmount"), _currentPaymentItems[0].totalAmount);
			tk2dTextMesh baseAmountText = GetTf("Offer1/Texts/textBaseAmount");
			tk2dSlicedSprite crossLine = transform.Find("Offer1/Static/CrossTextLine").GetComponent<tk2dSlicedSprite>();
			SetPriceTextField(baseAmountText, _currentPaymentItems[0].baseAmount);
			// The base amount text is set before CrossOutText so the line is fitted to the final
			// text.
			CrossOutText(baseAmountText, crossLine);
			buyBtn = transform.Find("Offer1/BuyButton").GetComponent<tk2dUIItem>();
			buyBtn.OnClick += BuyButtonClick;
		}

		protected override int GetEffectParticlesOrder()
		{
			return 14;
		}

		private void BuyButtonClick()
		{
			BuyItem(_currentPaymentItems[0]);
		}

		protected override void OnDestroy()
		{
			if (buyBtn != null)
			{
				buyBtn.OnClick -= BuyButtonClick;
			}
			base.OnDestroy();
		}
	}
}
