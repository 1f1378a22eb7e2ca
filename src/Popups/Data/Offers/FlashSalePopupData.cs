namespace Popups.Data.Offers
{
	public class FlashSalePopupData : PopupData
	{
		public FlashSalePopupData()
		{
			// Must match OfferPopupCreator.TYPE_FLASH_SALE.
			type = "offers/OfferFlash";
		}
	}
}
