/*
 * Popup request tagged with the flash sale offer type path.
 */
namespace Popups.Data.Offers
{
	public class FlashSalePopupData : PopupData
	{
		public FlashSalePopupData()
		{
			type = OfferPopupCreator.TYPE_FLASH_SALE;
		}
	}
}
