using UnityEngine;

/// <summary>
/// The career hub's overview: the manager, the player's team and its staff, set up anew on each Refresh.
/// </summary>
public class UICareerOverview : MenuComponent
{
    public UIManagerOverview m_managerOverview;
    public UIPlayerOverview m_playerOverview;
    public UIStaffOverview m_staffOverview;

    protected override void OnPreShow()
    {
        base.OnPreShow();
        Refresh();
    }

    public void Refresh()
    {
        // Reads the player data anew on every call, so each show reflects the current career state
        // rather than the state at first show.
        CareerPlayerData playerData = CareerManager.PlayerData;
        m_managerOverview.Setup(playerData);
        m_playerOverview.Setup(playerData, playerData.Team);
        m_staffOverview.Setup(playerData);
    }
}
