using SimpleSQL;

/// <summary>
/// How often the AI players of a league rank decide (CompetitionAISettings table).
/// </summary>
public class CompetitionAISettings
{
    [PrimaryKey]
    public int leagueRankId { get; set; }
    /// <summary>
    /// Seconds between an AI player's decisions.
    /// </summary>
    public float decisionInterval { get; set; }
    /// <summary>
    /// Chance (percent) of deciding at once instead of waiting for the interval.
    /// </summary>
    public float instantDecisionChance { get; set; }

    /// <summary>
    /// The fallback for a league rank with no row of its own: a decision every half second, 20
    /// percent of them at once.
    /// </summary>
    public static CompetitionAISettings GetDefaultSettings()
    {
        return new CompetitionAISettings { leagueRankId = 0, decisionInterval = 0.5f, instantDecisionChance = 20f };
    }
}
