/*
 * Shows one sale package: it finds its price labels and buy button in Start, and SetItemData
 * stores the package. On click it writes the cost label to the debug log.
 */
using UnityEngine;

namespace Popups.Items {
    public class SaleBuyItem: AdvancedMonoBehaviour {
        private tk2dTextMesh _baseAmount;
        private tk2dTextMesh _modAmount;
        private tk2dTextMesh _resultAmount;
        private tk2dTextMesh _cost;

        private tk2dUIItem _buyButtonItem;
        
        private Payments.PaymentItem _itemData;

        /// <summary>
        /// The children are found in Start, not Awake, so the fields stay null until the object's
        /// first frame has started.
        /// </summary>
        private void Start() {
            _baseAmount = transform.Find("PriceOld").gameObject.GetComponent<tk2dTextMesh>();
            _modAmount = transform.Find("PricePromo").gameObject.GetComponent<tk2dTextMesh>();
            _resultAmount = transform.Find("PriceResult").gameObject.GetComponent<tk2dTextMesh>();
            _cost = transform.Find("BuyButton/0_title").gameObject.GetComponent<tk2dTextMesh>();
            _buyButtonItem = transform.Find("BuyButton").gameObject.GetComponent<tk2dUIItem>();
            _buyButtonItem.OnClick += BuyButtonClick;
        }

        /// <summary>
        /// Only keeps the reference. No labels are changed here.
        /// </summary>
        public void SetItemData(Payments.PaymentItem itemData) {
            _itemData = itemData;
        }

        void BuyButtonClick() {
            Debug.Log("Buy button click: $" + _cost.text);
        }
        
        protected override void OnDestroy() {
            _buyButtonItem.OnClick -= BuyButtonClick;
            base.OnDestroy();
        }
    }
}
