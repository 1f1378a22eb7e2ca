using UnityEngine;
using System.Collections.Generic;

namespace ContainerUtils
{
    public class ScrollItemsContainerV : ScrollItemsContainer
    {
        /// add extra reverse order to have top to bottom items order in original data - depend on original data
        /// items order in container is top to bottom
        /// items order in initial data is bottom to top
        public override void SetItemsData(List<object> itemsData)
        {
            // A reversed copy is stored, so the caller's list is left as is and _itemsData holds
            // the reversed order.
            var reversedOrderList = new List<object>();
            for(int i = itemsData.Count - 1; i > -1; i--)
                reversedOrderList.Add(itemsData[i]);
            base.SetItemsData(reversedOrderList);
            CorrectVerticalPositions();
        }

        /// correct items positions after data changes
        protected virtual void CorrectVerticalPositions()
        {
            // Steps one item at a time for every data item, and once the last row reaches the max
            // border MoveOn clamps the extra steps.
            float firstItemPos = _itemsData.Count * _itemSize;
    	    while(firstItemPos > 0)
    	    {
    		    firstItemPos -= _itemSize;
    		    MoveItemsOn(-_itemSize, false);
    	    }
        }

        /// get the minimum value depend on vertical container implementation
        protected override float GetMinValue()
        {
            var maskObj = transform.Find("MinMaskObject").gameObject.GetComponent<tk2dUIMask>();
            return maskObj.renderer.bounds.max.y;
        }

        /// get the maximum value depend on vertical container implementation
        protected override float GetMaxValue()
        {
            var maskObj = transform.Find("MaxMaskObject").gameObject.GetComponent<tk2dUIMask>();
            return maskObj.renderer.bounds.min.y;
        }

        /// get the global displaying depth for vertical container implementation
        protected override float GetMaskedZValue()
        {
            var maskObj = transform.Find("MaxMaskObject").gameObject.GetComponent<tk2dUIMask>();
            return maskObj.renderer.bounds.min.z + maskObj.renderer.bounds.size.z * 0.5f;
        }

        /// inits position multiplers values - depend on container implementtation
        protected override void InitPositionMultipliers()
        {
            yPosMultiplier = 1;
            xPosMultiplier = 0;
        }

        /// moving container depending on dragging - y delta only value
        protected override void ProcessInputDeltas(float dx, float dy, bool onMouseUp = false)
        {
            base.ProcessInputDeltas(dx, dy, onMouseUp);
            onMouseUp = onMouseUp && Mathf.Abs(dy) > 0.25f;
            MoveItemsOn(dy, onMouseUp);
        }

        //overriden virtual methods
        /// the way object data is added to container for pool - items order in container is top to bottom
        protected override void AddItemDataToPool(object itemData)
        {
            // New items go to the front to match the reversed order.
            _itemsData.Insert(0, itemData);
        }

        /// add item to container - container implementation below check "scroll enabled" flag specifically
        public override void AddItemData(object itemData)
        {            
			// Inserting at index 0 shifts every item, so all rows are refreshed, not only any
			// newly created one.
			base.AddItemData(itemData);
            ReapplyItemsData();
            CorrectVerticalPositions();
        }

        /// remove item with check of old item length and new one length
        public override void RemoveItemData(object itemData)
        {
            // The base only shifts indexes, while reapplying also drops rows the shorter data no
            // longer fills.
            base.RemoveItemData(itemData);
            ReapplyItemsData();
            CorrectVerticalPositions();
        }
    }
}
