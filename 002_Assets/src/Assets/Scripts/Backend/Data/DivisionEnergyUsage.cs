using SimpleSQL;

/// <summary>
/// The energy (percent) a match in a division costs its players.
/// </summary>
public class DivisionEnergyUsage
{
    [PrimaryKey]
    public int id { get; set; }
    /// <summary>
    /// In percent, so 12.5 takes an eighth of full energy.
    /// </summary>
    public float usedPerMatch { get; set; }
}
