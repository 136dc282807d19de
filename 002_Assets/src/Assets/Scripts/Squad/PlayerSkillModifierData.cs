using SimpleSQL;

/// <summary>
/// A skill change an incident gives its player (static table, linked by incidentLink).
/// </summary>
public class PlayerSkillModifierData
{
    [PrimaryKey]
    public int id { get; set; }
    public int incidentLink { get; set; }
    /// <summary>
    /// The skill: speed, technique, passing, shooting, strength, tackling, heading or mentality.
    /// </summary>
    public string skill { get; set; }
    /// <summary>
    /// Added to the skill's stat modifier. For example, -2 lowers it by two.
    /// </summary>
    public int modifier { get; set; }
}
