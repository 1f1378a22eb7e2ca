/*
 * Fills the random box offer window from the first payment item. Its price goes on the buy button
 * title and its gift text on the promo label, or the label is hidden when that text is empty. A
 * timer field is set up, a buy click purchases the item, and the click handler is removed on
 * destroy.
 */
namespace Popups.Windows
{
	public class OfferBoxInvitePopup : BasePersonalOfferPopup
	{
		private tk2dUIItem buyBtn;

		public OfferBoxInvitePopup()
		{
		}

		public override void InitPopupContent(Popups.Data.PopupData popupData)
		{
			base.InitPopupContent(popupData);
			GetTf("Offer1/BuyButton/_0_title").text = "$" + _currentPaymentItems[0].price;
			buyBtn = transform.Find("Offer1/BuyButton").GetComponent<tk2dUIItem>();
			buyBtn.OnClick += BuyButtonClick;
			if (_currentPaymentItems[0].giftString.Equals(string.Empty))
			{
				transform.Find("Offer1/PromoLabel").gameObject.SetActive(false);
			}
			else
			{
				GetTf("Offer1/PromoLabel/PromoDiscount/discountValue").text = _currentPaymentItems[0].giftString;
			}
			InitTimerField(transform.Find("Offer1/TimerObject").gameObject, GetTf("Offer1/TimerObject/textTimeLeftValue"));
		}

		protected override int GetEffectParticlesOrder()
		{
			return 13;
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
