/*
 * Keeps a league-table row for each team of one group in memory and moves the rows to and from the
 * save through DatabaseManager. The constructor starts each row with zero counts for the given
 * competition and group. LoadStandings replaces the list with saved rows, SaveNewStandings stamps
 * every row with a competition and group before saving all of them, and Clear wipes the
 * competition's saved rows and the list. GetSortedStandings sorts a copy, so the stored order is
 * never changed.
 */
using System.Collections.Generic;

/// <summary>
/// The league table of a team pool: an entry for each team, saved in the save's StandingsEntry table.
/// </summary>
public class Standings
{
    private List<StandingsEntry> m_entries = new List<StandingsEntry>();
    private int m_playerTeamId;

    public Standings(List<TeamData> teams, int playerTeamId, int competitionId, int groupId)
    {
        m_playerTeamId = playerTeamId;
        foreach (TeamData team in teams)
        {
            m_entries.Add(new StandingsEntry { teamId = team.id, competitionId = competitionId, groupId = groupId });
        }
    }

    public List<StandingsEntry> StandingsEntries
    {
        get { return m_entries; }
    }

    /// <summary>
    /// The entries by points, then goal difference, then goals scored; the player's team first among equals.
    /// </summary>
    public List<StandingsEntry> GetSortedStandings()
    {
        List<StandingsEntry> sorted = new List<StandingsEntry>(m_entries);
        sorted.Sort((e1, e2) =>
        {
            // Comparing e2 to e1 makes every key descending.
            int result = e2.points.CompareTo(e1.points);
            if (result == 0)
            {
                result = e2.GoalDifference.CompareTo(e1.GoalDifference);
            }
            if (result == 0)
            {
                result = e2.goalsFor.CompareTo(e1.goalsFor);
            }
            if (result == 0)
            {
                // True sorts above false, so the player's team goes first when all else ties. For
                // example, two teams on 10 points, +3 and 8 goals put the player's team above.
                // Other full ties have no fixed order, since List.Sort is not stable.
                result = (e2.teamId == m_playerTeamId).CompareTo(e1.teamId == m_playerTeamId);
            }
            return result;
        });
        return sorted;
    }

    public void SaveNewStandings(int competitionId, int groupId)
    {
        foreach (StandingsEntry entry in m_entries)
        {
            // Overwrites each row's ids, so the same rows can be saved under a different
            // competition or group.
            entry.competitionId = competitionId;
            entry.groupId = groupId;
        }
        DatabaseManager.Instance.SaveAllStandingEntries(m_entries);
    }

    public void LoadStandings(int competitionId, int groupId)
    {
        m_entries = DatabaseManager.Instance.GetStandingsEntries(competitionId, groupId);
    }

    public void Clear(int competitionId)
    {
        DatabaseManager.Instance.ClearStandingEntries(competitionId);
        m_entries.Clear();
    }
}
