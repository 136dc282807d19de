using System.Collections.Generic;
using SimpleSQL;

/// <summary>
/// A boost of a player's skills for a number of rounds, as "skill=change" pairs (static trial packs, or a
/// player's active boosts in the save).
/// </summary>
public class PlayerModification
{
    [PrimaryKey, AutoIncrement]
    public int id { get; set; }
    public int playerId { get; set; }
    public int numRounds { get; set; }
    /// <summary>
    /// Pairs separated by commas, e.g. "speed=5,passing=-2".
    /// </summary>
    public string modifiers { get; set; }

    /// <summary>
    /// The parsed modifiers column. Only Setup fills it.
    /// </summary>
    private Dictionary<string, int> m_modifiers = new Dictionary<string, int>();

    public static PlayerModification Copy(PlayerModification source, int playerId)
    {
        // id is not copied.
        PlayerModification copy = new PlayerModification { playerId = playerId, numRounds = source.numRounds, modifiers = source.modifiers };
        copy.Setup();
        return copy;
    }

    /// <summary>
    /// Reads the modifiers column.
    /// </summary>
    public void Setup()
    {
        m_modifiers.Clear();
        if (string.IsNullOrEmpty(modifiers))
        {
            return;
        }
        foreach (string pair in modifiers.Split(','))
        {
            string[] split = pair.Split('=');
            // Keys are trimmed. A repeated skill keeps its last value. A pair without '=' or a
            // non-number value throws.
            m_modifiers[split[0].Trim()] = System.Convert.ToInt32(split[1]);
        }
    }

    public bool SetupFromSkillModifierData(int playerId, List<PlayerSkillModifierData> skillModifiers, int duration)
    {
        if (skillModifiers == null || skillModifiers.Count == 0)
        {
            // On false, this modification is left unchanged.
            return false;
        }
        List<string> pairs = new List<string>();
        foreach (PlayerSkillModifierData data in skillModifiers)
        {
            pairs.Add(data.skill + "=" + data.modifier);
        }
        this.playerId = playerId;
        numRounds = duration;
        modifiers = string.Join(",", pairs.ToArray());
        Setup();
        return true;
    }

    /// <summary>
    /// Adds the boost to the player's stat modifiers.
    /// </summary>
    public void ApplyBoost(PlayerDynamicInfo info)
    {
        PlayerDynamicInfo.PlayerStatModifications mods = info.StatsMods;
        // Each call adds again, so applying a boost twice doubles it.
        foreach (KeyValuePair<string, int> pair in m_modifiers)
        {
            // Unlisted names, such as stamina or flair, are ignored.
            switch (pair.Key)
            {
                case "speed": mods.speedMod += pair.Value; break;
                case "technique": mods.techniqueMod += pair.Value; break;
                case "passing": mods.passingMod += pair.Value; break;
                case "shooting": mods.shootingMod += pair.Value; break;
                case "strength": mods.strengthMod += pair.Value; break;
                case "tackling": mods.tacklingMod += pair.Value; break;
                case "heading": mods.headingMod += pair.Value; break;
                case "mentality": mods.mentalityMod += pair.Value; break;
            }
        }
    }

    /// <summary>
    /// Counts a played round; false once the boost has run out.
    /// </summary>
    public bool NewRound()
    {
        // Decrements first: numRounds 3 gives true, true, then false.
        return --numRounds > 0;
    }
}
