using SimpleSQL;

/// <summary>
/// A team that enters a competition next season (the save's NextSeasonPromotionData table).
/// </summary>
public class NextSeasonPromotionData
{
    /// <summary>
    /// The database assigns the id on insert.
    /// </summary>
    [PrimaryKey, AutoIncrement]
    public int id { get; set; }
    public int teamId { get; set; }
    public int competitionId { get; set; }
    public bool continentalCompetition { get; set; }
    /// <summary>
    /// The season in which the team enters the competition.
    /// </summary>
    public int seasonNumber { get; set; }
}
