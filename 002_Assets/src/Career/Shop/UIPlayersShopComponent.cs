/*
 * Fills a table with one labelled row per player from the database, up to m_playersPerPage of
 * them. The manager's own squad is excluded through the skip list, and the team id is passed in a
 * list. Each row shows the player's full name and formatted value.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The players page of the career shop: players of other teams the manager's level allows, with their value.
/// </summary>
public class UIPlayersShopComponent : UITableBase<PlayerData>, IShopComponent
{
    /// <summary>
    /// The count passed to GetPlayers with the manager's level.
    /// </summary>
    public int m_playersPerPage = 20;

    private int m_shopIndex = 0;

    #region Spawning
    /// <summary>
    /// Rows are built in one pass by PopulateTable, with no waiting.
    /// </summary>
    protected override bool UsePopulateTableRoutine
    {
        get
        {
            return false;
        }
    }

    protected override IEnumerable<PlayerData> GetDataSource()
    {
        CareerPlayerData careerData = CareerManager.PlayerData;
        // The ids of the manager's own players are passed as the skip list.
        List<int> skipPlayers = new List<int>();
        foreach (PlayerData player in careerData.Team.Players)
        {
            skipPlayers.Add(player.id);
        }

        return DatabaseManager.Instance.GetPlayers(0, careerData.ManagerData.level, skipPlayers, m_playersPerPage, 0, new List<int> { careerData.TeamId });
    }

    protected override void PopulateTable(IEnumerable<PlayerData> dataSource)
    {
        foreach (PlayerData player in dataSource)
        {
            // Each row is a copy of the template row, made active and kept in m_tableRows.
            GameObject uiRow = NGUITools.AddChild(m_uiGrid.gameObject, m_tableRowObject);
            uiRow.SetActive(true);
            m_tableRows.Add(uiRow);

            // The row's first label gets the name followed by the value. A row without a label
            // stays blank.
            UILabel label = uiRow.GetComponentInChildren<UILabel>();
            if (label != null)
            {
                label.text = player.GetFullName() + " " + IngameCurrencyEx.GetFormattedCurrency(player.value);
            }
        }
        OnPopulateDone();
    }
    #endregion

    #region IShopComponent Members

    public void SetShopIndex(int index)
    {
        m_shopIndex = index;
    }

    public int GetShopIndex()
    {
        return m_shopIndex;
    }

    public string GetShopName()
    {
        return LanguageManager.Instance.GetTextValue("Career.Shop.Players.Title");
    }

    #endregion
}
