using UnityEngine;

/// <summary>
/// A coach for hire in the coach shop.
/// </summary>
public class StaffItemRow : ShopItemRowBase<CoachShopItem>
{
    public UISprite m_managerSprite = null;

    public int GetCost()
    {
        return RowItem.price;
    }

    public void SetManagerSpriteName(string spriteName)
    {
        // A missing sprite reference or an empty name leaves the current sprite unchanged.
        if (m_managerSprite != null && !string.IsNullOrEmpty(spriteName))
        {
            m_managerSprite.spriteName = spriteName;
        }
    }
}
