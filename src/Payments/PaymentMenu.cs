/*
 * Keeps the offers of one named price list in three groups: mobile regular items, mobile special
 * items, and per-promo lists keyed by promo id. ReadFromHash parses raw rows into PaymentItem
 * objects and merges them into the groups by store id, then filters, sorts and numbers each list.
 * The lists persist between reads, so rows from several calls accumulate. LinkWithGoogleStoreSKU
 * can then prune items that have no matching SKU, and the getters walk the groups in one order:
 * common, special, then promo lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Payments
{
    public class PaymentMenu
    {
        string _name;
        List<PaymentItem> _commonItems;
        List<PaymentItem> _noMoneyItems;
        /// <summary>
        /// Maps a promo id to its items. A list is created the first time a row with that non-zero
        /// RPromoId arrives.
        /// </summary>
        Dictionary<int, List<PaymentItem>> _rPromoLists;

        public PaymentMenu(string name)
        {
            _name = name;
            _commonItems = new List<PaymentItem>();
            _noMoneyItems = new List<PaymentItem>();
            _rPromoLists = new Dictionary<int, List<PaymentItem>>();
        }

        public string name { get { return _name; } }
        
        /// <summary>
        /// GetProductIdentifiers sizes its array from this count, so both must cover the same
        /// lists.
        /// </summary>
        public int TotalItems
        {
            get
            {
                int promoItemscount = 0;
                foreach (List<PaymentItem> promoItemsList in _rPromoLists.Values)
                {
                    promoItemscount += promoItemsList.Count;
                }
                return _commonItems.Count + _noMoneyItems.Count + promoItemscount;
            }
        }

        /// <summary>
        /// Matching on storeId means that a repeated id, within one read or in a later read,
        /// updates the existing object instead of adding a copy. Only the amounts, gift text,
        /// price, badge flags, hidden and storeId are copied. Type, special, mobile, serviceId,
        /// rPromoID and flashItem keep their first values.
        /// </summary>
        void RefreshOrAddItem(List<PaymentItem> targetList, PaymentItem targetItem)
        {
            PaymentItem foundItem = targetList.Find(x => x.storeId == targetItem.storeId);

            if (foundItem != null)
            {
                foundItem.baseAmount = targetItem.baseAmount;
                foundItem.totalAmount = targetItem.totalAmount;
                foundItem.giftString = targetItem.giftString;
                foundItem.price = targetItem.price;
                foundItem.bestPrice = targetItem.bestPrice;
                foundItem.mostPopular = targetItem.mostPopular;
                foundItem.hidden = targetItem.hidden;
                foundItem.storeId = targetItem.storeId;
            }
            else
            {
                targetList.Add(targetItem);
            }
        }

        public void ReadFromHash(ArrayList menuData)
        {
            Debug.Log("Reading menu: " + _name + ", rawItems: " + menuData.Count);

            if (menuData.Count > 0)
            {
                for (int i = 0; i < menuData.Count; i++)
                {
                    PaymentItem priceItem = new PaymentItem();
                    List<PaymentItem> displayList = null;

                    priceItem.ReadFromHash(menuData[i] as Hashtable);
                    // A row with no promo id joins a group only when mobile is true; otherwise
                    // displayList stays null and the row is dropped. Promo rows skip the mobile
                    // check.
                    if (priceItem.rPromoID == 0)
                    {
                        if (priceItem.mobile)
                        {
                            if (priceItem.special)
                            {
                                displayList = _noMoneyItems;
                            }
                            else
                            {
                                displayList = _commonItems;
                            }
                        }
                    }
                    else
                    {
                        displayList = GetPromoItemsList(priceItem.rPromoID);
                        if (displayList == null)
                        {
                            displayList = new List<PaymentItem>();
                            _rPromoLists.Add(priceItem.rPromoID, displayList);
                        }
                    }
                    if (displayList != null)
                    {
                        RefreshOrAddItem(displayList, priceItem);
                    }
                }
                
                // Filtering runs after merging, so a row that arrives hidden also removes the item
                // merged earlier under that store id.
                ClearInvalidItems(_commonItems);
                _commonItems.Sort(ComparePaymentItems);
                SetAmountIndexes(_commonItems);

                ClearInvalidItems(_noMoneyItems);
                _noMoneyItems.Sort(ComparePaymentItems);
                SetAmountIndexes(_noMoneyItems);

                foreach (int promoId in _rPromoLists.Keys)
                {
                    ClearInvalidItems(_rPromoLists[promoId]);
                    _rPromoLists[promoId].Sort(ComparePaymentItems);
                    SetAmountIndexes(_rPromoLists[promoId]);
                }

            }
        }

        List<PaymentItem> GetPromoItemsList(int promoId)
        {
            if (_rPromoLists.ContainsKey(promoId))
            {
                return _rPromoLists[promoId];
            }
            return null;
        }

        /// <summary>
        /// Returns null for an unknown promo id. Otherwise it returns a new list of the items whose
        /// flashItem equals flashSale, so the default call yields the non-flash offers.
        /// </summary>
        public List<PaymentItem> GetPromoItemsForDisplay(int promoId, bool flashSale = false)
        {
            if (_rPromoLists.ContainsKey(promoId))
            {
                return _rPromoLists[promoId].FindAll(delegate(PaymentItem item) {
                    return (item.flashItem == flashSale);
                });
            }
            return null;
        }

        /// <summary>
        /// Removes hidden items and items with an empty storeId, which is what a row without
        /// googlePlayId yields. After RemoveAt the next item shifts into slot i, so i is stepped
        /// back to examine it.
        /// </summary>
        void ClearInvalidItems(List<PaymentItem> itemsList)
        {
            for (int i = 0; i < itemsList.Count; i++)
            {
                if (itemsList[i].hidden)
                {
                    itemsList.RemoveAt(i);
                    i--;
                }
                else if (itemsList[i].storeId.Equals(string.Empty))
                {
                    itemsList.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Numbers the items from 6 downward in list order, so after the descending sort the
        /// largest pack gets 6. Example: totals 1000, 500 and 100 get indexes 6, 5 and 4. A seventh
        /// item gets 0, and any further items get negative values.
        /// </summary>
        void SetAmountIndexes(List<PaymentItem> itemsList)
        {
            int count = 6;
            for (int i = 0; i < itemsList.Count; i++)
            {
                itemsList[i].amountIndex = count--;
            }
        }

        /// <summary>
        /// Sorts from the largest totalAmount to the smallest. Equal totals compare as 0, and
        /// List.Sort does not keep their input order.
        /// </summary>
        int ComparePaymentItems(PaymentItem item1, PaymentItem item2)
        {
            if (item1.totalAmount > item2.totalAmount)
            {
                return -1;
            }
            else if (item1.totalAmount < item2.totalAmount)
            {
                return 1;
            }
            return 0;
        }
        
        public List<PaymentItem> commonItems { get { return _commonItems; } }

        public List<PaymentItem> noMoneyItems { get { return _noMoneyItems; } }

        /// <summary>
        /// An item that shares a storeId with an item in another group appears once for each group.
        /// </summary>
        public string[] GetProductIdentifiers()
        {
            string[] IAPItems = new string[TotalItems];

            int index = 0;
            foreach (PaymentItem priceItem in _commonItems)
            {
                IAPItems[index] = priceItem.storeId;
                index++;
            }
            foreach (PaymentItem priceItem in _noMoneyItems)
            {
                IAPItems[index] = priceItem.storeId;
                index++;
            }
            foreach (List<PaymentItem> promoItemsList in _rPromoLists.Values)
            {
                foreach (PaymentItem priceItem in promoItemsList)
                {
                    IAPItems[index] = priceItem.storeId;
                    index++;
                }
            }
            return IAPItems;
        }

        /// <summary>
        /// Returns the first match in group order, or null if no item has that storeId.
        /// </summary>
        public PaymentItem GetItemByProductID(string productID)
        {
            foreach (PaymentItem priceItem in _commonItems)
            {
                if (priceItem.storeId.Equals(productID))
                {
                    return priceItem;
                }
            }
            foreach (PaymentItem priceItem in _noMoneyItems)
            {
                if (priceItem.storeId.Equals(productID))
                {
                    return priceItem;
                }
            }
            foreach (List<PaymentItem> promoItemsList in _rPromoLists.Values)
            {
                foreach (PaymentItem priceItem in promoItemsList)
                {
                    if (priceItem.storeId.Equals(productID))
                    {
                        return priceItem;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Drops every item in all three groups whose storeId is not a key of skusDict. The i--
        /// after RemoveAt keeps the shifted next item from being skipped. amountIndex values are
        /// not renumbered, so gaps can remain.
        /// </summary>
        public void LinkWithGoogleStoreSKU(Dictionary<string, GoogleSkuInfo> skusDict)
        {
            for (int i = 0; i < _commonItems.Count; i++)
            {
                if (!skusDict.ContainsKey(_commonItems[i].storeId))
                {
                    Debug.Log("Not found payItem : " + commonItems[i].storeId + ", REMOVING");
                    _commonItems.RemoveAt(i);
                    i--;
                }
            }
            for (int i = 0; i < _noMoneyItems.Count; i++)
            {
                if (!skusDict.ContainsKey(_noMoneyItems[i].storeId))
                {
                    Debug.Log("Not found special payItem : " + _noMoneyItems[i].storeId + ", REMOVING");
                    _noMoneyItems.RemoveAt(i);
                    i--;
                }
            }
            foreach (List<PaymentItem> promoItemsList in _rPromoLists.Values)
            {
                for (int i = 0; i < promoItemsList.Count; i++)
                {
                    if (!skusDict.ContainsKey(promoItemsList[i].storeId))
                    {
                        Debug.Log("Not found offer item: " + promoItemsList[i].storeId + ", REMOVING");
                        promoItemsList.RemoveAt(i);
                        i--;
                    }
                }
            }
        }
    }
}
