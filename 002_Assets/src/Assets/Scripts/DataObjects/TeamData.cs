using SimpleSQL;

/// <summary>
/// A team as listed in the TeamData table (static teams, positive ids) or the save's FillerTeamData table
/// (filler teams, negative ids).
/// </summary>
public class TeamData
{
    [PrimaryKey]
    public int id { get; set; }
    public string name { get; set; }
    public int leagueRank { get; set; }
    public int countryId { get; set; }
    public bool isFillerTeam { get; set; }

    private CompetitionAISettings m_aiSettings;

    /// <summary>
    /// Filler teams are given negative ids.
    /// </summary>
    public static bool IsFillerTeam(int teamId)
    {
        // Zero and positive ids are static teams.
        return teamId < 0;
    }

    [Ignore]
    public virtual bool IsPlayerTeam
    {
        get { return false; }
    }

    /// <summary>
    /// How the AI plays for a team of this league rank.
    /// </summary>
    [Ignore]
    public CompetitionAISettings AISettings
    {
        get
        {
            // Read once for each object; later changes to the table are not seen.
            if (m_aiSettings == null)
            {
                // Defaults when the rank has no row.
                m_aiSettings = DatabaseManager.Instance.GetCompetitionAISettings(leagueRank) ?? CompetitionAISettings.GetDefaultSettings();
            }
            return m_aiSettings;
        }
    }

    public virtual FullTeamData GetFullTeamData()
    {
        // Looked up by id; FullTeamData returns itself instead.
        return CareerTeamDataManager.GetFullTeamData(id);
    }

    public override string ToString()
    {
        return string.Format("{0} ({1})", name, id);
    }
}
