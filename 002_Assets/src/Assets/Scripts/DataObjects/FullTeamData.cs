using System.Collections.Generic;
using SimpleSQL;

/// <summary>
/// A team with its kits, AI settings and players (the whole TeamData row).
/// </summary>
public class FullTeamData : TeamData
{
    #region Database columns
    public int cupType { get; set; }

    public string homeKit { get; set; }
    public string homeKitShirt { get; set; }
    public string homeKitShirtAddition { get; set; }
    public string homeKitShorts { get; set; }
    public string awayKit { get; set; }
    public string awayKitShirt { get; set; }
    public string awayKitShirtAddition { get; set; }
    public string awayKitShorts { get; set; }
    public string goalkeeperHomeKitShirt { get; set; }
    public string goalkeeperHomeKitShirtAddition { get; set; }
    public string goalkeeperHomeKitShorts { get; set; }
    public string goalkeeperAwayKitShirt { get; set; }
    public string goalkeeperAwayKitShirtAddition { get; set; }
    public string goalkeeperAwayKitShorts { get; set; }

    public EFormationType defaultFormation { get; set; }
    public int skillModifier { get; set; }
    public int numSupportSlots { get; set; }
    public float slideChance { get; set; }
    public int addDefenders { get; set; }
    public bool useAIZones { get; set; }
    public float aiZoneRadius { get; set; }
    public int aiZoneMaxDefenders { get; set; }
    public int stadiumSizeOverride { get; set; }
    #endregion

    private List<PlayerData> m_players = new List<PlayerData>();

    public FullTeamData()
    {
    }

    [Ignore]
    public List<PlayerData> Players
    {
        get { return m_players; }
        set { m_players = value; }
    }

    /// <summary>
    /// Starters taken off for youth players, with the position each had (PlayerTeam.RevertYouthPlayersFix).
    /// </summary>
    [Ignore]
    public Dictionary<PlayerData, EFormationPosition> ReplacedPlayers { get; set; }

    public override FullTeamData GetFullTeamData()
    {
        return this;
    }

    /// <summary>
    /// Loads the team's players, from the save's filler tables for a filler team; returns how many.
    /// </summary>
    public int GetPlayers(bool loadDynamicInfo, bool fromFillerTables)
    {
        m_players = DatabaseManager.Instance.GetPlayersOfTeam(id, fromFillerTables);
        if (loadDynamicInfo)
        {
            foreach (PlayerData player in m_players)
            {
                player.LoadOrCreateDynamicInfo(true);
            }
        }
        return m_players.Count;
    }

    /// <summary>
    /// Saves where each player stands in the given formation.
    /// </summary>
    public void SaveFormationSetup(EFormationType formationType)
    {
        TeamFormationData data = TeamFormationData.Load(id, formationType) ?? new TeamFormationData { teamId = id, formationType = formationType };
        data.SetPitchIndices(m_players);
        data.Save();
    }
}
