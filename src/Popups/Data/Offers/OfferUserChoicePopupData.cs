namespace Popups.Data.Offers
{
	public class OfferUserChoicePopupData : PopupData
	{
		public OfferUserChoicePopupData()
		{
			// Must match OfferPopupCreator.TYPE_OFFER_USER_CHOICE.
			type = "offers/OfferChoice_1_of_3";
		}
	}
}
