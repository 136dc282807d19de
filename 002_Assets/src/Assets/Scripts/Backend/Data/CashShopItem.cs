/// <summary>
/// A pack of game money sold for real money.
/// </summary>
public class CashShopItem : RealShopItem
{
    /// <summary>
    /// The game money the pack gives.
    /// </summary>
    public int amount { get; set; }
}
