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

    /// <summary>
    /// Never null from construction; the Players setter or GetPlayers can replace the list.
    /// </summary>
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

    /// <summary>
    /// This is already the full data, so there is no lookup.
    /// </summary>
    public override FullTeamData GetFullTeamData()
    {
        return this;
    }

    /// <summary>
    /// Loads the team's players, from the save's filler tables for a filler team; returns how many.
    /// </summary>
    public int GetPlayers(bool loadDynamicInfo, bool fromFillerTables)
    {
        // Replaces the list, so players set before are dropped.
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
        // Reuses the stored row for this team and formation, else makes one with id 0 so Save
        // inserts it.
        TeamFormationData data = TeamFormationData.Load(id, formationType) ?? new TeamFormationData { teamId = id, formationType = formationType };
        // Benched players are written too, so loading puts every player back.
        data.SetPitchIndices(m_players);
        data.Save();
    }

    #region Line-up
    private static bool IsAvailable(PlayerData player)
    {
        // Injured or banned players are never picked for a slot.
        return !player.DynamicInfo.IsInjured && !player.DynamicInfo.IsBanned;
    }

    private List<PlayerData> GetStarters()
    {
        return m_players.FindAll(p => p.DynamicInfo.PitchIndex != EPitchIndex.Benched);
    }

    /// <summary>
    /// Fills the eleven slots of the team's formation: with the best fit and fittest players when bestSetup, else
    /// as the squad lines up by default (start positions). onlyReplaceUnavailable keeps the line-up and only fills
    /// the slots of injured or banned starters (or empty ones) with substitutes.
    /// </summary>
    public void DoAutoBestSetup(bool bestSetup, bool onlyReplaceUnavailable)
    {
        // Slots come from the team's default formation, whatever formation is on screen.
        FormationDataHandler formation = TeamManager.Instance.FormationMappings.CreateHandler(defaultFormation);
        List<EPitchIndex> slots = new List<EPitchIndex>();
        EFormationPosition position;
        // Walks slot indices from 0 until the formation has no position for one; slot i is
        // EPitchIndex i.
        for (int i = 0; formation.FindBestPosition(i, out position); i++)
        {
            PlayerData holder = m_players.Find(p => p.DynamicInfo.PitchIndex == (EPitchIndex)i);
            // A slot is refilled when it is empty, when every slot is redone, or when its holder
            // is unavailable.
            if (holder == null || !onlyReplaceUnavailable || !IsAvailable(holder))
            {
                slots.Add((EPitchIndex)i);
            }
        }
        // Holders of refilled slots go to the bench first, so those still available compete again.
        foreach (PlayerData player in m_players.FindAll(p => slots.Contains(p.DynamicInfo.PitchIndex)))
        {
            player.DynamicInfo.PitchIndex = EPitchIndex.Benched;
            player.DynamicInfo.CurrentPosition = EFormationPosition.Benched;
        }
        // Starters in kept slots are not in this list and stay where they are.
        List<PlayerData> free = m_players.FindAll(p => IsAvailable(p) && p.DynamicInfo.PitchIndex == EPitchIndex.Benched);

        // Slots are filled in index order, so earlier slots get first pick of the free players.
        foreach (EPitchIndex slot in slots)
        {
            formation.FindBestPosition((int)slot, out position);
            PlayerData chosen = null;
            foreach (PlayerData candidate in free)
            {
                // Strictly greater: on a tie the earlier player in the list keeps the slot.
                if (chosen == null || Fit(candidate, position, bestSetup) > Fit(chosen, position, bestSetup))
                {
                    chosen = candidate;
                }
            }
            // With nobody free, the slot stays empty.
            if (chosen != null)
            {
                free.Remove(chosen);
                chosen.DynamicInfo.PitchIndex = slot;
                chosen.DynamicInfo.CurrentPosition = position;
            }
        }
    }

    private static float Fit(PlayerData player, EFormationPosition position, bool bestSetup)
    {
        bool keeper = position == EFormationPosition.GK;
        // The 1000 outweighs everything else, so keepers go in goal and outfielders outfield
        // before position or skill counts.
        float fit = (player.StartPosition == EFormationPosition.GK) == keeper ? 1000f : 0f;
        if (bestSetup)
        {
            // Energy is a 0-1 fraction: skill sum 500 at 0.8 energy plus a best-position match
            // scores 1000 + 100 + 400 = 1500.
            fit += (player.BestPosition == position ? 100f : 0f) + player.GetSkillSum() * player.DynamicInfo.GetEnergyPercentage();
        }
        else
        {
            // Skill is scaled down so it mostly separates players of equal position score: a skill
            // sum of 500 adds 5 against 100 for the start position.
            fit += (player.StartPosition == position ? 100f : 0f) + player.GetSkillSum() * 0.01f;
        }
        return fit;
    }

    /// <summary>
    /// Gives players without a shirt name their last name.
    /// </summary>
    public void FillNames()
    {
        foreach (PlayerData player in m_players)
        {
            // A null or empty shirt name both count as missing.
            if (string.IsNullOrEmpty(player.shirtName))
            {
                player.shirtName = player.lastName;
            }
        }
    }

    public PlayerData GetRandomPlayer(bool onlyStarters, bool allowGoalKeeper, PlayerData exclude)
    {
        // Keepers are judged by start position, not the slot they hold now; exclude may be null.
        List<PlayerData> candidates = m_players.FindAll(p => p != exclude
            && (!onlyStarters || p.DynamicInfo.PitchIndex != EPitchIndex.Benched)
            && (allowGoalKeeper || p.StartPosition != EFormationPosition.GK));
        // Null when no player qualifies.
        return candidates.Count > 0 ? candidates.RandomElement() : null;
    }

    /// <summary>
    /// The team's level on the skill scale (1 to GameGlobals.SkillMax): its players' (or starters') mean skill.
    /// </summary>
    public int GetTeamSkillLevel(bool onlyStarters = false)
    {
        List<PlayerData> players = onlyStarters ? GetStarters() : m_players;
        // An empty squad, or no starters, rates the lowest level rather than dividing by zero.
        if (players.Count == 0)
        {
            return 1;
        }
        float sum = 0f;
        foreach (PlayerData player in players)
        {
            // The skill sum over 10 is on the level scale: sums 640 and 560 give 64 and 56, a mean
            // of 60.
            sum += player.GetSkillSum() / 10f;
        }
        // Rounded, then held within 1 to SkillMax.
        return UnityEngine.Mathf.Clamp(UnityEngine.Mathf.RoundToInt(sum / players.Count), 1, GameGlobals.SkillMax);
    }

    /// <summary>
    /// The attacking level on the same scale: the mean of shooting, passing and technique.
    /// </summary>
    public int GetTeamOffenseLevel(bool onlyStarters = false)
    {
        return GetTeamLevel(onlyStarters, p => (p.shooting + p.passing + p.technique) / 3f);
    }

    /// <summary>
    /// The defending level on the same scale: the mean of tackling, strength and heading.
    /// </summary>
    public int GetTeamDefenseLevel(bool onlyStarters = false)
    {
        return GetTeamLevel(onlyStarters, p => (p.tackling + p.strength + p.heading) / 3f);
    }

    /// <summary>
    /// Shared by the offense and defense levels, with the same empty rule and clamp as
    /// GetTeamSkillLevel; shooting 70, passing 60 and technique 80 rate 70.
    /// </summary>
    private int GetTeamLevel(bool onlyStarters, System.Func<PlayerData, float> skill)
    {
        List<PlayerData> players = onlyStarters ? GetStarters() : m_players;
        if (players.Count == 0)
        {
            return 1;
        }
        float sum = 0f;
        foreach (PlayerData player in players)
        {
            sum += skill(player);
        }
        return UnityEngine.Mathf.Clamp(UnityEngine.Mathf.RoundToInt(sum / players.Count), 1, GameGlobals.SkillMax);
    }

    /// <summary>
    /// Exchanges the two players' places in the line-up.
    /// </summary>
    public void SwapPlayers(PlayerData first, PlayerData second)
    {
        // Slot and position move together, so a substitute swapped in takes the starter's position
        // as well.
        EPitchIndex pitchIndex = first.DynamicInfo.PitchIndex;
        EFormationPosition position = first.DynamicInfo.CurrentPosition;
        first.DynamicInfo.PitchIndex = second.DynamicInfo.PitchIndex;
        first.DynamicInfo.CurrentPosition = second.DynamicInfo.CurrentPosition;
        second.DynamicInfo.PitchIndex = pitchIndex;
        second.DynamicInfo.CurrentPosition = position;
    }

    /// <summary>
    /// The starters' mean energy, 0 to 100.
    /// </summary>
    public float GetTeamStart11EnergyLevel()
    {
        List<PlayerData> starters = GetStarters();
        if (starters.Count == 0)
        {
            // No starters gives 0.
            return 0f;
        }
        float sum = 0f;
        foreach (PlayerData player in starters)
        {
            sum += player.DynamicInfo.GetEnergyPercentage();
        }
        // Energies are 0-1 fractions: starters at 0.8 and 0.6 give 70.
        return sum / starters.Count * 100f;
    }
    #endregion
}
