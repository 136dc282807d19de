using SimpleSQL;

/// <summary>
/// How many of a shop item (an energy item id) the manager holds.
/// </summary>
public class InventoryItemData
{
    /// <summary>
    /// The id is the shop item's id, so each item has one row with its count.
    /// </summary>
    [PrimaryKey]
    public int id { get; set; }
    public int count { get; set; }
}
