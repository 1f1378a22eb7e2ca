/*
 * Shows a free-spins amount as one or two digit sprites, then closes itself after two seconds.
 * Each decimal digit picks a sprite named "free_" plus that digit. With a single digit, the second
 * slot is hidden and the first is moved to X 0.
 */
namespace Popups.Windows {

    public class FreeSpinsPopup : SingleTextValuePopup {

        #region Constrictor

        public FreeSpinsPopup() {
        }

        #endregion

        #region Init

        public override void InitPopupContent(Popups.Data.PopupData popupData) {
            base.InitPopupContent(popupData);

            Popups.Data.SingleValuePopupData dataValue = popupData as Popups.Data.SingleValuePopupData;
            // For an amount of 12 the characters are '1' and '2', so the two slots get sprites
            // "free_1" and "free_2".
            char[] digits = dataValue.amount.ToString().ToCharArray();
            if (digits.Length > 1) {
                tk2dSprite digitSprite = transform.Find("Numbers/Number0").gameObject.GetComponent<tk2dSprite>();
                digitSprite.SetSprite("free_" + digits[0]);
                digitSprite = transform.Find("Numbers/Number1").gameObject.GetComponent<tk2dSprite>();
                digitSprite.SetSprite("free_" + digits[1]);
            } else {
                // With one digit only Number0 is used, so Number1 is switched off before the lone
                // digit is placed.
                transform.Find("Numbers/Number1").gameObject.SetActive(false);
                tk2dSprite digitSprite = transform.Find("Numbers/Number0").gameObject.GetComponent<tk2dSprite>();
                digitSprite.SetSprite("free_" + digits[0]);
                GOUtils.SetLocalPosTo(digitSprite.gameObject, 0, 0, 0, ModifyConstants.X);
            }

            AutoCloseAfterSeconds(2f);
        }

        #endregion

    }
}
