/*
 * One team's row in a league table, stored with its competition and group; points is a stored
 * column and is not worked out from wins and draws.
 */
using SimpleSQL;

/// <summary>
/// A team's line in a league table (the save's StandingsEntry table).
/// </summary>
public class StandingsEntry
{
    [PrimaryKey, AutoIncrement]
    public int id { get; set; }
    public int competitionId { get; set; }
    public int groupId { get; set; }
    public int teamId { get; set; }
    public int played { get; set; }
    public int wins { get; set; }
    public int draws { get; set; }
    public int losses { get; set; }
    public int goalsFor { get; set; }
    public int goalsAgainst { get; set; }
    public int points { get; set; }

    [Ignore]
    public int Points
    {
        get { return points; }
    }

    [Ignore]
    public int GoalDifference
    {
        // For example, 12 scored and 15 conceded gives -3.
        get { return goalsFor - goalsAgainst; }
    }

    public string GetUpdateSQL()
    {
        // Finds the row by competition, group and team rather than by id.
        return string.Format("UPDATE StandingsEntry SET played={0}, wins={1}, draws={2}, losses={3}, goalsFor={4}, goalsAgainst={5}, points={6} WHERE competitionId={7} AND groupId={8} AND teamId={9}",
                             played, wins, draws, losses, goalsFor, goalsAgainst, points, competitionId, groupId, teamId);
    }
}
