/*
 * Popup request tagged with the random box invite type path.
 */
namespace Popups.Data.Offers
{
	public class OfferBoxInvitePopupData : PopupData
	{
		public OfferBoxInvitePopupData()
		{
			type = OfferPopupCreator.TYPE_OFFER_RANDOM;
		}
	}
}
