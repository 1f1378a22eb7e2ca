namespace Popups.Data.Offers
{
	public class OfferUserChoicePopupData : PopupData
	{
		public OfferUserChoicePopupData()
		{
			type = OfferPopupCreator.TYPE_OFFER_USER_CHOICE;
		}
	}
}
