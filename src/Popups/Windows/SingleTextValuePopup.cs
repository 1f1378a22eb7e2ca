/*
 * Base popup that writes a SingleValuePopupData amount into a text field chosen by subclasses.
 */
using Popups.Data;
using UnityEngine;


namespace Popups.Windows
{
    public class SingleTextValuePopup : BasePopup
    {
        public override void InitPopupContent(PopupData popupData)
        {
            base.InitPopupContent(popupData);
        }

        protected void SetTextAmountValue (SingleValuePopupData popupData)
        {
            tk2dTextMesh amountField = GetTextField().gameObject.GetComponent<tk2dTextMesh>();
            amountField.text = StringUtils.GetStringWithSeparator(popupData.amount.ToString(),3," ");
        }

        /// <summary>
        /// Returns null here; SetTextAmountValue dereferences the result, so any subclass that
        /// calls it must override this.
        /// </summary>
        protected virtual Transform GetTextField()
        {
            return null;
        }
    }
}
