namespace Popups.Data.Offers
{
	public class OfferSinglePopupData : PopupData
	{
		public OfferSinglePopupData()
		{
			// Must match OfferPopupCreator.TYPE_OFFER_SINGLE.
			type = "offers/OfferSingle";
		}
	}
}
