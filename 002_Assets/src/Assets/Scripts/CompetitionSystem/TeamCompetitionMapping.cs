using SimpleSQL;

/// <summary>
/// A team taking part in an ongoing competition (the save's TeamCompetitionMapping table).
/// </summary>
public class TeamCompetitionMapping
{
    [PrimaryKey, AutoIncrement]
    public int id { get; set; }
    public int teamId { get; set; }
    public int competitionId { get; set; }
    public int groupId { get; set; }
    public bool continentalCompetition { get; set; }

    /// <summary>
    /// Worked out from the sign of teamId, so it is never stored (a negative id means a filler
    /// team).
    /// </summary>
    [Ignore]
    public bool isFillerTeam
    {
        get { return TeamData.IsFillerTeam(teamId); }
    }

    public override string ToString()
    {
        return string.Format("team {0} in competition {1} (group {2})", teamId, competitionId, groupId);
    }
}
