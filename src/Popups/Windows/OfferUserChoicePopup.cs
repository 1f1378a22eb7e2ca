using System.Collections.Generic;
using UnityEngine;
namespace Popups.Windows
{
	public class OfferUserChoicePopup : BasePersonalOfferPopup
	{
		private List<tk2dUIItem> _buyButtons;

		public OfferUserChoicePopup()
		{
		}

		public override void InitPopupContent(Popups.Data.PopupData popupData)
		{
			base.InitPopupContent(popupData);
			_buyButtons = new List<tk2dUIItem>();
			// Coin sprites for the first three offers; later offers keep their default sprite.
			string[] coinSpriteNames = new string[3] { "gold-1", "gold-2", "gold-3" };
			for (int i = 0; i < _currentPaymentItems.Count; i++)
			{
				// Offer objects are named from index 0; a missing child is skipped, and a null in its
				// place keeps each button at its item's index.
				Transform offer = base.transform.Find("Offer" + i);
				if (offer != null)
				{
					if (i < coinSpriteNames.Length)
					{
						offer.Find("Static/coins").GetComponent<tk2dSprite>().SetSprite(coinSpriteNames[i]);
					}
					tk2dTextMesh baseAmountText = GetTf("Offer" + i + "/Texts/textBaseAmount");
					SetPriceTextField(baseAmountText, _currentPaymentItems[i].baseAmount);
					CrossOutText(baseAmountText, offer.Find("Texts/CrossTextLine").GetComponent<tk2dSlicedSprite>());
					SetPriceTextField(GetTf("Offer" + i + "/Texts/textResultAmount"), _currentPaymentItems[i].totalAmount);
					GetTf("Offer" + i + "/Texts/textPrice").text = "$" + _currentPaymentItems[i].price;
					GetTf("Offer" + i + "/PromoLabel/PromoDiscount/discountValue").text = _currentPaymentItems[i].giftString;
					tk2dUIItem buyButton = offer.Find("BuyButton").GetComponent<tk2dUIItem>();
					// OnClickUIItem passes the clicked item so one handler serves all buttons.
					buyButton.OnClickUIItem += BuyButtonClick;
					_buyButtons.Add(buyButton);
				}
				else
				{
					_buyButtons.Add(null);
				}
			}
		}

		private void BuyButtonClick(tk2dUIItem uiItem)
		{
			// Button list index is the item index; a skipped Offer child holds a null there.
			BuyItem(_currentPaymentItems[_buyButtons.IndexOf(uiItem)]);
		}

		protected override void OnDestroy()
		{
			if (_buyButtons != null)
			{
				foreach (tk2dUIItem buyButton in _buyButtons)
				{
					if (buyButton != null)
					{
						buyButton.OnClickUIItem -= BuyButtonClick;
					}
				}
			}
			base.OnDestroy();
		}
	}
}
