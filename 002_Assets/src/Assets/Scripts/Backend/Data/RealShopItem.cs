using SimpleSQL;

/// <summary>
/// A shop item, bought with game money or, when it has a store identifier, with real money.
/// </summary>
public class RealShopItem
{
    [PrimaryKey]
    public int id { get; set; }
    public string itemName { get; set; }
    public string description { get; set; }
    public string spriteName { get; set; }
    public int price { get; set; }
    public string androidIdentifier { get; set; }
    public string appleIdentifier { get; set; }

    /// <summary>
    /// The store identifier of the platform.
    /// </summary>
    [Ignore]
    public string Identifier
    {
        get
        {
#if UNITY_IPHONE
            return appleIdentifier;
#else
            return androidIdentifier;
#endif
        }
    }

    [Ignore]
    public bool HasIndetifier
    {
        get { return !string.IsNullOrEmpty(Identifier); }
    }

    /// <summary>
    /// The store's product for a real-money item, once the shop has fetched it.
    /// </summary>
    [Ignore]
    public IAPProductDesc IAPProductDesc { get; private set; }

    /// <summary>
    /// A real-money item the store has no product for (no connection).
    /// </summary>
    [Ignore]
    public bool IsOffline
    {
        get { return HasIndetifier && IAPProductDesc == null; }
    }

    public void SetIAPProduct(IAPProductDesc product)
    {
        IAPProductDesc = product;
    }
}
