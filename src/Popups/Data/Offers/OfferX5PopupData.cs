namespace Popups.Data.Offers
{
	public class OfferX5PopupData : PopupData
	{
		public OfferX5PopupData()
		{
			type = OfferPopupCreator.TYPE_OFFER_X5;
		}
	}
}
