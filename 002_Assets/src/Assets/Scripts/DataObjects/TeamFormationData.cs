using System.Collections.Generic;
using SimpleSQL;

/// <summary>
/// Where the players of a team stand in one formation: "playerId=pitchIndex" pairs, saved per team and formation.
/// </summary>
public class TeamFormationData
{
    [PrimaryKey, AutoIncrement]
    public int id { get; set; }
    public int teamId { get; set; }
    public EFormationType formationType { get; set; }
    public string pitchIndices { get; set; }

    /// <summary>
    /// Keyed "teamId_formationType" and kept until ClearCache. Only rows that were found or saved
    /// are cached, so a missing one is asked of the database again.
    /// </summary>
    private static Dictionary<string, TeamFormationData> s_cache = new Dictionary<string, TeamFormationData>();

    public static TeamFormationData Load(int teamId, EFormationType formationType)
    {
        string key = teamId + "_" + formationType;
        TeamFormationData data;
        if (!s_cache.TryGetValue(key, out data))
        {
            data = DatabaseManager.Instance.GetTeamFormationData(teamId, formationType);
            if (data != null)
            {
                // The cached object is shared, so one caller's changes are seen by the others even
                // before Save.
                s_cache[key] = data;
            }
        }
        return data;
    }

    public static void ClearCache()
    {
        s_cache.Clear();
    }

    public void SetPitchIndices(List<PlayerData> players)
    {
        List<string> pairs = new List<string>();
        foreach (PlayerData player in players)
        {
            pairs.Add(player.id + "=" + (int)player.DynamicInfo.PitchIndex);
        }
        // Gives e.g. "7=0,9=3"; an empty squad gives an empty string.
        pitchIndices = string.Join(",", pairs.ToArray());
    }

    /// <summary>
    /// The saved slot of each player, by player id.
    /// </summary>
    public Dictionary<int, EPitchIndex> GetPitchIndices()
    {
        Dictionary<int, EPitchIndex> result = new Dictionary<int, EPitchIndex>();
        if (!string.IsNullOrEmpty(pitchIndices))
        {
            foreach (string pair in pitchIndices.Split(','))
            {
                string[] split = pair.Split('=');
                // A pair that is not two numbers throws from Convert.ToInt32 or the index. A
                // repeated player id keeps its last slot.
                result[System.Convert.ToInt32(split[0])] = (EPitchIndex)System.Convert.ToInt32(split[1]);
            }
        }
        return result;
    }

    public void Save()
    {
        // An id of 0 marks a row not stored yet, so it is inserted, otherwise updated.
        if (id == 0)
        {
            DatabaseManager.Instance.InsertObject(this);
        }
        else
        {
            DatabaseManager.Instance.UpdateObject(this);
        }
        // Cached after saving, so Load returns this object from then on.
        s_cache[teamId + "_" + formationType] = this;
    }

    /// <summary>
    /// Puts the team's players in their saved slots; players the data does not name go to the bench.
    /// </summary>
    public void UpdateTeamFromData(Team team)
    {
        Dictionary<int, EPitchIndex> indices = GetPitchIndices();
        foreach (PlayerData player in team.Info.Players)
        {
            EPitchIndex index;
            // Only the slot is set; CurrentPosition is left as it was.
            player.DynamicInfo.PitchIndex = indices.TryGetValue(player.id, out index) ? index : EPitchIndex.Benched;
        }
    }
}
