/// <summary>
/// A player of a filler team, kept in the save's FillerPlayerData table.
/// </summary>
public class FillerPlayerData : PlayerData
{
    public FillerPlayerData()
    {
    }

    /// <summary>
    /// Copies the database columns only. Parsed positions and dynamic info are rebuilt lazily.
    /// </summary>
    public FillerPlayerData(PlayerData source) : base(source)
    {
    }
}
