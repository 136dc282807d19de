// Stand-in for Prime31's GooglePurchase and GoogleSkuInfo: a purchase and a product as Google Play billing reports them.
public class GooglePurchase
{
    public string packageName = string.Empty;
    public string orderId;
    public string productId;
    public string developerPayload;
    public string type = "inapp";
    public string purchaseToken;
    public string signature;
}

public class GoogleSkuInfo
{
    public string title;
    public string price;
    public string description;
    public string productId;
    public string priceCurrencyCode;
}
