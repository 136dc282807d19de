using UnityEngine;

/// <summary>
/// An energy item in the energy shop, with how many of it the manager holds.
/// </summary>
public class EnergyItemRow : ShopItemRowBase<EnergyShopItem>
{
    public UILabel m_energyItemLabel = null;
    public UILabel m_numberHeldLabel = null;

    public override void Setup(EnergyShopItem item)
    {
        base.Setup(item);
        SetLabel(m_energyItemLabel, item.itemName);
    }

    /// <summary>
    /// Price in game money, checked against the manager's balance before buying.
    /// </summary>
    public int GetCost()
    {
        return RowItem.price;
    }

    /// <summary>
    /// Callers pass 0 when the inventory holds none of the item.
    /// </summary>
    public void SetNumberHeld(int count)
    {
        SetLabel(m_numberHeldLabel, count.ToString());
    }
}
