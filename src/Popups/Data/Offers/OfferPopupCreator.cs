/*
 * Turns the payment manager's personal promo into a popup request for the popup manager. Each
 * offer PopupData subclass sets its type to one of the TYPE_ paths here, while the SALE_TYPE_
 * values are matched against the promo's saleType. AutoOpenOfferPopup does nothing without a
 * promo, and the flash sale popup also needs the promo to be in its flash state.
 */
using System.Collections.Generic;
using Payments;
namespace Popups.Data.Offers
{
	public class OfferPopupCreator
	{
		public const string TYPE_FLASH_SALE = "offers/OfferFlash";

		public const string TYPE_OFFER_X5 = "offers/OfferX5";

		public const string TYPE_OFFER_RANDOM = "offers/OfferBoxInvite";

		public const string TYPE_OFFER_RANDOM_OPEN = "offers/OfferBoxOpened";

		public const string TYPE_OFFER_USER_CHOICE = "offers/OfferChoice_1_of_3";

		public const string TYPE_OFFER_SINGLE = "offers/OfferSingle";

		public const string SALE_TYPE_X5 = "x5";

		public const string SALE_TYPE_RANDOM = "random_package";

		public const string SALE_TYPE_USER_CHOICE = "user_choice";

		public const string SALE_TYPE_SINGLE = "single_position";

		/// <summary>
		/// dp is not used.
		/// </summary>
		private static Dictionary<string, int> dp;

		public static void AutoOpenOfferPopup()
		{
			if (PaymentManager.instance.personalPromo != null)
			{
				OpenOfferPopup(PaymentManager.instance.personalPromo);
			}
		}

		public static void OpenFlashSalePopup()
		{
			if (PaymentManager.instance.personalPromo != null && PaymentManager.instance.personalPromo.inFlashState)
			{
				PopupManager.instance.AddPopup(new FlashSalePopupData());
			}
		}

		public static void OpenOfferPopup(PersonalPaymentPromo promoInstance)
		{
			PopupData popupData = null;
			// Maps the promo's sale type to its popup data; e.g. "random_package" queues the box
			// invite popup.
			switch (promoInstance.saleType)
			{
			case SALE_TYPE_X5:
				popupData = new OfferX5PopupData();
				break;
			case SALE_TYPE_RANDOM:
				popupData = new OfferBoxInvitePopupData();
				break;
			case SALE_TYPE_USER_CHOICE:
				popupData = new OfferUserChoicePopupData();
				break;
			case SALE_TYPE_SINGLE:
				popupData = new OfferSinglePopupData();
				break;
			}
			// An unmatched saleType leaves popupData null, and nothing is queued.
			if (popupData != null)
			{
				PopupManager.instance.AddPopup(popupData);
			}
		}
	}
}
