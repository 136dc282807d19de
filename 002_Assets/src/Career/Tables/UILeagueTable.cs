/*
 * Reads the sorted standings of the league's first team pool and adds one row per team in that
 * order. Each row gets its rank, team name and the entry, and is highlighted when the team is the
 * player's. A promotion mapping matching the rank supplies the table line drawn for it.
 */
using System.Collections.Generic;
using UnityEngine;
using Core.Career;

/// <summary>
/// The career hub's standings of the player's league, sorted by points, goal difference and goals, with the
/// promotion and relegation lines of the league's mappings.
/// </summary>
public class UILeagueTable : UITableBase<StandingsEntry>
{
    protected override bool UsePopulateTableRoutine
    {
        get { return false; }
    }

    protected override IEnumerable<StandingsEntry> GetDataSource()
    {
        // Only the first team pool's standings are shown.
        return CareerManager.PlayerLeague.TeamPools[0].Standings.GetSortedStandings();
    }

    protected override void PopulateTable(IEnumerable<StandingsEntry> dataSource)
    {
        Competition league = CareerManager.PlayerLeague;
        List<StandingsEntry> standings = new List<StandingsEntry>(dataSource);

        int rank = 1;
        foreach (StandingsEntry entry in standings)
        {
            // A positive qualificationTypeId counts from the top and a negative one from the
            // bottom. With 20 teams, rank 20 gives 20 - 21 = -1, so -1 is last place and -2 is
            // second to last. With no match the line is None.
            CompetitionPromotionMapping mapping = league.PromotionsFrom.Find(p => (p.qualificationTypeId > 0 && (int)p.qualificationTypeId == rank) ||
                                                                                 (p.qualificationTypeId < 0 && (int)p.qualificationTypeId == rank - (standings.Count + 1)));

            GameObject row = NGUITools.AddChild(m_uiGrid.gameObject, m_tableRowObject);
            row.SetActive(true);
            // Zero-padded names such as "009" and "010" make the row names sort in rank order.
            row.name = rank.ToString("000");
            row.GetComponent<UICompetitionTableRowLeague>().Setup(rank++, CareerTeamDataManager.GetTeam(entry.teamId).name, entry.teamId == CareerManager.PlayerData.TeamId, entry,
                                                                   mapping != null ? mapping.displayTableLine : CompetitionPromotionMapping.EDisplayTableLine.None);
            m_tableRows.Add(row);
        }

        OnPopulateDone();
    }
}
