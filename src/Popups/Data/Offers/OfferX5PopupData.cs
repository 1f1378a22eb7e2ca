namespace Popups.Data.Offers
{
	public class OfferX5PopupData : PopupData
	{
		public OfferX5PopupData()
		{
			// Must match OfferPopupCreator.TYPE_OFFER_X5.
			type = "offers/OfferX5";
		}
	}
}
