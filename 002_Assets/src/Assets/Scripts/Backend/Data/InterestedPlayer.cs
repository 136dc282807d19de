using SimpleSQL;

/// <summary>
/// A player of another team offered to the manager, with the round the offer ends.
/// </summary>
public class InterestedPlayer
{
    /// <summary>
    /// playerId is the key, so a player has one offer at a time.
    /// </summary>
    [PrimaryKey]
    public int playerId { get; set; }
    public int teamId { get; set; }
}
