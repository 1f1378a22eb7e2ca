/*
 * Holds one store offer parsed from a raw Hashtable row. ReadFromHash fills the fields from fixed
 * keys, and PaymentMenu later merges, filters and sorts these objects. A missing key reads as
 * null, which the Convert calls turn into an empty string, zero or false, so a partial row still
 * loads.
 */
using System;
using System.Collections;

namespace Payments
{
    public class PaymentItem
    {
        public string serviceId;
        public long baseAmount;
        public long totalAmount;
        public string giftString;
        public float price;
        public string storeId;
        public bool bestPrice;
        public bool mostPopular;
        public int amountIndex;
        public int rPromoID;
        public bool flashItem;
        public string type;
        public bool special;
        public bool hidden;
        public bool mobile;
        public const string COINS = "coins";
        public const string CHEST = "chest";

        /// <summary>
        /// Resets bestPrice and mostPopular to false on every read. amountIndex is not set here;
        /// the menu sets it after sorting.
        /// </summary>
        public void ReadFromHash(Hashtable itemRaw)
        {
            serviceId = Convert.ToString(itemRaw["id"]);
            storeId = Convert.ToString(itemRaw["googlePlayId"]);
            type = Convert.ToString(itemRaw["type"]);
            special = Convert.ToBoolean(itemRaw["special"]);
            hidden = Convert.ToBoolean(itemRaw["hidden"]);
            mobile = Convert.ToBoolean(itemRaw["mobile"]);
            baseAmount = Convert.ToInt64(itemRaw["base"]);
            totalAmount = Convert.ToInt64(itemRaw["total"]);
            giftString = Convert.ToString(itemRaw["gift"]);
            price = (float)Convert.ToDouble(itemRaw["price"]);
            rPromoID = Convert.ToInt32(itemRaw["RPromoId"]);
            flashItem = Convert.ToBoolean(itemRaw["RPromoIsFlash"]);
            bestPrice = false;
            mostPopular = false;
        }
    }
}
