/*
 * Popup request for the opened box, carrying the coins to show.
 */
namespace Popups.Data.Offers
{
	public class OfferBoxOpenedPopupData : PopupData
	{
		public long coins;

		public OfferBoxOpenedPopupData()
		{
			type = OfferPopupCreator.TYPE_OFFER_RANDOM_OPEN;
		}
	}
}
