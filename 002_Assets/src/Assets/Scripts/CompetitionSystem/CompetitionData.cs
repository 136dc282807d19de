using SimpleSQL;

/// <summary>
/// A competition of the static data (CompetitionData table): a league, cup or preseason with its schedule and
/// the tables its earnings, experience, energy use and stadium come from.
/// </summary>
public class CompetitionData
{
    [PrimaryKey]
    public int id { get; set; }
    public string name { get; set; }
    public string shortName { get; set; }
    public int countryId { get; set; }
    /// <summary>
    /// Stored as the enum's numbers, which are listed in CompetitionDefines.
    /// </summary>
    public CompetitionDefines.ECompetitionType competitionTypeId { get; set; }
    public CompetitionDefines.ECompetitionLevel competitionLevelId { get; set; }
    public CompetitionDefines.ECompetitionLocale competitionLocaleId { get; set; }
    public int leagueRank { get; set; }
    public int numTeams { get; set; }
    public int groups { get; set; }
    public int legs { get; set; }
    public int startWeek { get; set; }
    public int duration { get; set; }
    public bool firstMeetLastMode { get; set; }
    public bool skipFirstSeason { get; set; }
    public bool isVisibleToUser { get; set; }
    public int currencyEarningsId { get; set; }
    public int experienceEarningsId { get; set; }
    public int energyUsageId { get; set; }
    public int stadiumDataId { get; set; }

    /// <summary>
    /// The name as shown to the user: line breaks kept out.
    /// </summary>
    [Ignore]
    public string FormattedName
    {
        // Both the two characters backslash-n as written in the data and a real line break become
        // spaces.
        get { return name.Replace("\\n", " ").Replace("\n", " "); }
    }
}
