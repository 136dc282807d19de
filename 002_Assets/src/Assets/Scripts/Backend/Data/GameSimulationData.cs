using SimpleSQL;

/// <summary>
/// The odds a simulated match is played with (SimulationData table).
/// </summary>
public class GameSimulationData
{
    /// <summary>
    /// Only the id column is mapped.
    /// </summary>
    [PrimaryKey]
    public int id { get; set; }
}
