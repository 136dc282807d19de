using SimpleSQL;

/// <summary>
/// Which teams of one competition go on to another (CompetitionPromotionMapping table).
/// </summary>
public class CompetitionPromotionMapping
{
    /// <summary>
    /// The line drawn under a qualifying place in a league table.
    /// </summary>
    public enum EDisplayTableLine
    {
        None = 0,
        Promotion = 1,
        Relegation = 2,
        Qualification = 3
    }

    [PrimaryKey]
    public int id { get; set; }
    /// <summary>
    /// Both ids refer to CompetitionData rows.
    /// </summary>
    public int promoteFromCompId { get; set; }
    public int promoteToCompId { get; set; }
    /// <summary>
    /// Stored as a number: negative for bottom places, 1 to 99 for top places, 100 and up for the
    /// special kinds.
    /// </summary>
    public CompetitionDefines.EPromotionQualificationType qualificationTypeId { get; set; }
    public int fillerTeamCount { get; set; }
    public EDisplayTableLine displayTableLine { get; set; }
}
