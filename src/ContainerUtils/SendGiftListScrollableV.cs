/*
 * Vertical gift list that adds an item only when it is not already present, and hands out its live
 * data list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ContainerUtils
{
    public class SendGiftListScrollableV : ScrollItemsContainerV
    {
        protected override void CorrectVerticalPositions()
        {
            float firstItemPos = _itemsData.Count * _itemSize;
    	    // Rows move only while the total height stays under the scroll area: with item size 1
    	    // and area 5, three items move three times, while six items never move.
    	    while(firstItemPos > 0 && firstItemPos < ScrollAreaSize)
    	    {
    		    firstItemPos -= _itemSize;
    		    MoveItemsOn(-_itemSize, false);
    	    }
        }

		public override void AddItemData(object itemData)
		{
			if(_itemsData.IndexOf(itemData) == -1)
            	base.AddItemData(itemData);
		}
		
		public List<object> GetItemsData()
		{
			return _itemsData;
		}
    }
}
