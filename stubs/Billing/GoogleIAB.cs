// Stand-in for the Google Play billing plugin (a billing service): GoogleIAB calls; every purchase answers unpaid.
using System.Collections.Generic;

public static class GoogleIAB
{
    static GooglePurchase _nextPaid;

    // Only a test calls this: the next purchaseProduct succeeds with this purchase.
    public static void SetNextPurchasePaid(GooglePurchase purchase)
    {
        _nextPaid = purchase;
    }

    public static void init(string publicKey)
    {
        GoogleIABManager.BillingSupported();
    }

    // Knows every product asked for; the user owns none.
    public static void queryInventory(string[] skus)
    {
        var skuList = new List<GoogleSkuInfo>();
        foreach (string sku in skus)
        {
            skuList.Add(new GoogleSkuInfo { productId = sku });
        }
        GoogleIABManager.QueryInventorySucceeded(new List<GooglePurchase>(), skuList);
    }

    public static void purchaseProduct(string sku)
    {
        GooglePurchase purchase = _nextPaid;
        _nextPaid = null;
        if (purchase == null)
        {
            GoogleIABManager.PurchaseFailed("Purchase of " + sku + " not paid");
            return;
        }
        purchase.productId = sku;
        GoogleIABManager.PurchaseSucceeded(purchase);
    }

    public static void consumeProduct(string sku)
    {
    }
}
