namespace Popups.Data.Offers
{
	public class OfferSinglePopupData : PopupData
	{
		public OfferSinglePopupData()
		{
			type = OfferPopupCreator.TYPE_OFFER_SINGLE;
		}
	}
}
