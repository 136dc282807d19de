using SimpleSQL;

/// <summary>
/// The energy (percent) a match in a division costs the starters and the substitutes, and what a week of rest gives back.
/// </summary>
public class DivisionEnergyUsage
{
    [PrimaryKey]
    public int id { get; set; }
    public float starterUsage { get; set; }
    public float substituteUsage { get; set; }
    public float weeklyRecovery { get; set; }
}
