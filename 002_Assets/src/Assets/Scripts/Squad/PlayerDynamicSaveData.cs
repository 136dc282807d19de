using SimpleSQL;

/// <summary>
/// The saved part of a player's dynamic info (PlayerDynamicInfo.CreateSaveData).
/// </summary>
public class PlayerDynamicSaveData
{
    /// <summary>
    /// At most one row per id.
    /// </summary>
    [PrimaryKey]
    public int id { get; set; }
    public int teamId { get; set; }
    public float trueEnergy { get; set; }
    public FoulCheck.ECardType cardType { get; set; }
    public int cardRounds { get; set; }
    public int cardYellowCount { get; set; }
    public bool cardYellowToRed { get; set; }
    public float injuredRounds { get; set; }
    public int injuryLength { get; set; }
}
