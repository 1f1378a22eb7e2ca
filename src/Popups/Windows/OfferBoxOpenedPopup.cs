/*
 * Shows how many coins the opened box gave and closes through the collect button.
 */
namespace Popups.Windows
{
	public class OfferBoxOpenedPopup : BasePopup
	{
		public OfferBoxOpenedPopup()
		{
		}

		public override void InitPopupContent(Popups.Data.PopupData popupData)
		{
			base.InitPopupContent(popupData);
			transform.Find("Offer1/CollectButton").GetComponent<tk2dUIItem>().OnClick += CloseItemClickHandler;
			ScalingTextMesh scalingTextMesh = transform.Find("Offer1/Texts/textCoinsAmountValue").gameObject.GetComponent<ScalingTextMesh>();
			// Assumes the data is an OfferBoxOpenedPopupData; the coins are passed with 3 and ","
			// as the grouping arguments.
			scalingTextMesh.SetScaledText(StringUtils.GetStringWithSeparator((popupData as Popups.Data.Offers.OfferBoxOpenedPopupData).coins, 3, ","));
		}

		protected override void OnDestroy()
		{
			if (popupData != null)
			{
				// Popup data is required here, so closing dispatches a coins update on the user
				// data only after content was set.
				MainScript.gameData.user.DispatchUpdateData(UserDataUpdateType.COINS);
			}
			base.OnDestroy();
		}
	}
}
