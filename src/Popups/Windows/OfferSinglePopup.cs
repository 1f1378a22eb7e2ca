/*
 * Fills the single-position offer window from the first payment item: price, result amount and
 * gift text, with the promo label hidden when that text is empty. The buy button purchases the
 * item, its handler is removed on destroy, and the effect particle order is 15.
 */
namespace Popups.Windows
{
	public class OfferSinglePopup : BasePersonalOfferPopup
	{
		private tk2dUIItem buyBtn;

		public OfferSinglePopup()
		{
		}

		public override void InitPopupContent(Popups.Data.PopupData popupData)
		{
			base.InitPopupContent(popupData);
			GetTf("Offer1/Texts/textPrice").text = "$" + _currentPaymentItems[0].price;
			SetPriceTextField(GetTf("Offer1/Texts/textResultAmount"), _currentPaymentItems[0].totalAmount);
			if (_currentPaymentItems[0].giftString.Equals(string.Empty))
			{
				transform.Find("Offer1/PromoLabel").gameObject.SetActive(false);
			}
			else
			{
				GetTf("Offer1/PromoLabel/PromoDiscount/discountValue").text = _currentPaymentItems[0].giftString;
			}
			buyBtn = transform.Find("Offer1/BuyButton").GetComponent<tk2dUIItem>();
			buyBtn.OnClick += BuyButtonClick;
		}

		protected override int GetEffectParticlesOrder()
		{
			return 15;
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
