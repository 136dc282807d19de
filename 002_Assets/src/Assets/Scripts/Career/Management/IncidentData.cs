/*
 * Describes one incident row, used both for the static random templates and for the save's raised
 * incidents with their answers. The constructor marks a new incident unanswered and unchained,
 * SetResponse records the answer, and IsInfoIncident sorts out the information types by their
 * number range.
 */
using SimpleSQL;

/// <summary>
/// An incident: news for the manager, some with a yes/no choice. The static IncidentData table holds the random
/// incidents (types below 99) and their texts; the save's IncidentData table the ones raised and their answers.
/// </summary>
public class IncidentData
{
    /// <summary>
    /// Random types are numbered from 0; career-raised types start at 100 and count up one by one
    /// (LowEnergyPreMatch is 101), and IsInfoIncident depends on all of them staying at 100 or
    /// above.
    /// </summary>
    public enum EIncidentType
    {
        GenericTextInfo = 0,
        ChangeTeamName = 1,
        ChangeTeamColor = 2,
        MatchResultBonus = 3,
        GoalBonus = 4,
        PlayerShopBan = 5,
        SquadChangeBan = 6,
        AIControl = 7,
        RewardPlayer = 8,
        LosePlayer = 9,
        CashEvent = 10,
        ManagerExpEvent = 11,
        EnergyEvent = 12,
        PlayerSkillEvent = 13,
        ShopInformation = 14,
        PlayerBan = 15,
        Injury = 16,
        TriggerIncident = 17,
        TaskResult = 18,

        // Information raised by the career itself, never picked at random
        LowMoneyInfo = 100,
        LowEnergyPreMatch,
        LowEnergyPostMatch,
        NeverBoughtPlayersInfo,
        NeverBoughtCoach,
        SlowEnergyRegain,
        LeagueStartInfo,
        LeaguePromotionInfo,
        LeagueRelegationInfo,
        LeagueEndInfo,
        SwitchTeam,
        CupStartInfo,
        CupWonInfo,
        CupKnockedOutInfo,
        CupEndInfo,
        PreseasonInfo,
        PreseasonFirstInfo,
        PreseasonEndInfo,
        LosingStreakInfo,
        LevelUpInfo,
        WeekSummary,
        SeasonSummary,
        Ageing,
        PlayerStatsChange,
        SellPlayers
    }

    public enum EIncidentResponse
    {
        None = -1,
        No = 0,
        Yes = 1,
        /// <summary>
        /// YES is another name for Yes and shares its value 1, so the two compare equal.
        /// </summary>
        YES = Yes,
        POSITIVE = 2
    }

    public enum EVisualStyle
    {
        GenericAppInfo = 0,
        InternalTeamEmail = 1,
        Newspaper = 2
    }

    [PrimaryKey]
    public int id { get; set; }
    public EIncidentType incidentType { get; set; }
    public EVisualStyle visualStyle { get; set; }
    public int levelPreReq { get; set; }
    public string headerText { get; set; }
    public string description { get; set; }
    public string headerTranslationKey { get; set; }
    public string descTranslationKey { get; set; }
    public bool yesNoPrompt { get; set; }
    public EIncidentResponse incidentResponse { get; set; }
    public int incidentDuration { get; set; }
    public float incidentNumValue1 { get; set; }
    public float incidentNumValue2 { get; set; }
    public string incidentTextValue { get; set; }
    /// <summary>
    /// The chain fields describe a follow-up incident; -1, set by the constructor, matches no
    /// EIncidentType value.
    /// </summary>
    public int chainIncidentType { get; set; }
    public float chainIncidentChance { get; set; }
    public int chainIncidentMatchDelay { get; set; }
    public bool moveToFormationMenu { get; set; }
    public int relevateCompetitionId { get; set; }

    public IncidentData()
    {
        // None (-1) marks an incident not answered yet.
        incidentResponse = EIncidentResponse.None;
        chainIncidentType = -1;
    }

    [Ignore]
    public bool IsInfoIncident
    {
        // True for GenericTextInfo (0) and every type from LowMoneyInfo (100) up; the random types
        // 1 to 18 give false.
        get { return incidentType >= EIncidentType.LowMoneyInfo || incidentType == EIncidentType.GenericTextInfo; }
    }

    public void SetResponse(EIncidentResponse response)
    {
        incidentResponse = response;
    }

    public string GetHeaderText()
    {
        // Returns the stored text as it is; headerTranslationKey is not used here.
        return headerText;
    }
}
