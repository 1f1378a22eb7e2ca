/*
 * Shows one coin package in the quick-buy list and raises buyAction with that package when its buy
 * button is tapped. Awake finds all child elements and hides the two highlight backgrounds.
 * SetItemData fills the labels and picks the background and coin icon, and always returns to the
 * normal view. EnableDoubleBuyView then switches to a view with a crossed-out old price and a
 * marker. Because SetItemData hides the marker, the line and the old price, EnableDoubleBuyView
 * has to be called after it, or its changes are undone.
 */
using System;
using UnityEngine;

namespace Popups.Items {
    public class QuickBuyItem: AdvancedMonoBehaviour {
        /// <summary>
        /// Invoked with the current item's data on each buy click. Subscribers learn which package
        /// was chosen.
        /// </summary>
        public event Action<Payments.PaymentItem> buyAction;
        
        private tk2dTextMesh _giftAmount;
        private tk2dTextMesh _resultAmount;
        private tk2dTextMesh _cost;
        private tk2dSprite _coinsAmount;

        private tk2dUIItem _buyButtonItem;

        private Payments.PaymentItem _itemData;

        private tk2dTextMesh _oldPriceText;
        private tk2dSlicedSprite _oldPriceLine;
        private tk2dSprite _doublePayMark;

        private GameObject _bestPriceBg;
        private GameObject _mostPopularBg;
        private GameObject _defaultBg;

        private void Awake() {
            _giftAmount = transform.Find("PriceAdditional").gameObject.GetComponent<tk2dTextMesh>();
            _resultAmount = transform.Find("PriceResult").gameObject.GetComponent<tk2dTextMesh>();
            _coinsAmount = transform.Find("CoinsAmount").gameObject.GetComponent<tk2dSprite>();

            _oldPriceText = transform.Find("OldPrice").gameObject.GetComponent<tk2dTextMesh>();
            _oldPriceLine = transform.Find("OldPriceLine").GetComponent<tk2dSlicedSprite>();
            _doublePayMark = transform.Find("DoubleBuyMark").GetComponent<tk2dSprite>();

            _cost = transform.Find("PriceMoney").gameObject.GetComponent<tk2dTextMesh>();
            _buyButtonItem = transform.Find("BuyButton").gameObject.GetComponent<tk2dUIItem>();

            _buyButtonItem.OnClick += BuyButtonClick;

            _defaultBg = transform.Find("LineBg").gameObject;
            _bestPriceBg = transform.Find("bestPrice").gameObject;
            _mostPopularBg = transform.Find("mostPopular").gameObject;

            _bestPriceBg.SetActive(false);
            _mostPopularBg.SetActive(false);
        }

        public void SetItemData(Payments.PaymentItem itemData) {
            Debug.Log("Active: " + gameObject.activeSelf);
            _itemData = itemData;
            _giftAmount.text = "+" + itemData.giftString;
            // Amounts go through StringUtils.GetStringWithSeparator with group size 3 and a comma
            // separator.
            _resultAmount.text = StringUtils.GetStringWithSeparator(itemData.totalAmount.ToString(), 3, ",");
            _oldPriceText.text = StringUtils.GetStringWithSeparator(itemData.baseAmount.ToString(), 3, ",");
            _cost.text = "$" + itemData.price.ToString();

            // A package with no gift text hides the "+" gift label entirely.
            if (itemData.giftString == string.Empty) {
                _giftAmount.gameObject.SetActive(false);
            }

			// The coin icon is chosen by name from amountIndex, for example "coin2" for index 2.
			// Only a sprite id above 0 is applied. Otherwise the icon object is hidden.
			var currSpriteIndex = _coinsAmount.GetSpriteIdByName("coin" + _itemData.amountIndex);
			
			if (currSpriteIndex > 0) {
				_coinsAmount.SetSprite(currSpriteIndex);
			}
			else {
				_coinsAmount.gameObject.SetActive(false);
			}
            
            // Each label's mesh capacity is set to its exact text length so nothing is cut short.
            _giftAmount.maxChars = _giftAmount.text.Length;
            _resultAmount.maxChars = _resultAmount.text.Length;
            _oldPriceText.maxChars = _oldPriceText.text.Length;
            _cost.maxChars = _cost.text.Length;

            // When only one of bestPrice and mostPopular is set, that background shows and the
            // default is hidden. When both are set, both special backgrounds show. When neither is
            // set, only LineBg shows.
            _bestPriceBg.SetActive(itemData.bestPrice);
            _mostPopularBg.gameObject.SetActive(itemData.mostPopular);
            _defaultBg.SetActive(!(itemData.bestPrice || itemData.mostPopular));

            _oldPriceLine.gameObject.SetActive(false);
            _oldPriceText.gameObject.SetActive(false);
            _doublePayMark.gameObject.SetActive(false);
            // In the normal view, the result amount is placed 1 world unit to the right of the old
            // price label's x, even though that label is hidden.
            GOUtils.SetGlobalX(_resultAmount.transform, _oldPriceText.transform.position.x + 1f);
        }

        public void EnableDoubleBuyView() {
            _doublePayMark.gameObject.SetActive(true);
            // The result amount moves to the marker's x plus half the marker's rendered width.
            GOUtils.SetGlobalX(_resultAmount.transform, _doublePayMark.transform.position.x + _doublePayMark.renderer.bounds.size.x * 0.5f);
            _giftAmount.gameObject.SetActive(false);
            _oldPriceText.gameObject.SetActive(true);

            _oldPriceLine.gameObject.SetActive(true);

            var lineDim = _oldPriceLine.dimensions;
            var baseWidth = _oldPriceText.renderer.bounds.size.x;
            // The strike line is 10% longer than the old price text. For example, text 2.0 units
            // wide gives 0.2 extra and a 2.2-unit line.
            var additionalLineWidth = baseWidth * 0.1f;

            // Sliced-sprite dimensions are in texels, so the world width is divided by
            // texelSize.x. With a texelSize.x of 0.01, the 2.2 units become 220.
            lineDim.x = (baseWidth + additionalLineWidth) / _oldPriceLine.CurrentSprite.texelSize.x;
            _oldPriceLine.dimensions = lineDim;
            // The line starts half the extra width, 0.1 in the example, to the left of the old
            // price label's x.
            GOUtils.SetGlobalX(_oldPriceLine.transform, _oldPriceText.transform.position.x - additionalLineWidth * 0.5f);
        }

        void BuyButtonClick() {
            Debug.Log("Buy button click: " + _cost.text);
            buyAction(_itemData);
        }

        protected override void OnDestroy() {
            _buyButtonItem.OnClick -= BuyButtonClick;
            base.OnDestroy();
        }
        
        
        public Payments.PaymentItem ItemData {
            get { return _itemData; }
        }
    }
}
