// Stand-in for the Google Play billing plugin (a billing service): a purchase and a store product.
public class GooglePurchase
{
    public string productId;
    public string originalJson;
}

public class GoogleSkuInfo
{
    public string productId;
}
