using SimpleSQL;

/// <summary>
/// The odds a simulated match is played with (SimulationData table).
/// </summary>
public class GameSimulationData
{
    [PrimaryKey]
    public int id { get; set; }
    public int baseRollValue { get; set; }
    public int goalChanceMin { get; set; }
    public int goalChanceMax { get; set; }
    public float homeAdvantage { get; set; }
}
