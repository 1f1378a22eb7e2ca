namespace Popups.Data.Offers
{
	public class OfferBoxInvitePopupData : PopupData
	{
		public OfferBoxInvitePopupData()
		{
			// Must match OfferPopupCreator.TYPE_OFFER_RANDOM.
			type = "offers/OfferBoxInvite";
		}
	}
}
