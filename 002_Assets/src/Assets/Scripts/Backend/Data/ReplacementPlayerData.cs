/// <summary>
/// A player brought in to replace one of the team's players, kept in the save.
/// </summary>
public class ReplacementPlayerData : PlayerData
{
    public int replacedPlayerId { get; set; }
}
