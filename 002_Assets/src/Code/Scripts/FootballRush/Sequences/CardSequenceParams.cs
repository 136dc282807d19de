using UnityEngine;

/// <summary>
/// sequence parameters for CardSequence: the booked player, where the foul was and the card
/// </summary>
public class CardSequenceParams : SequenceParams
{
    /// <summary>
    /// Fixed at construction. The player must not be null, since CardSequence uses him at once.
    /// </summary>
    public CardSequenceParams(Player player, Vector2 foulPosition, FoulCheck.ECardType cardType)
    {
        Player = player;
        FoulPosition = foulPosition;
        CardType = cardType;
    }

    public Player Player { get; private set; }

    public Vector2 FoulPosition { get; private set; }

    public FoulCheck.ECardType CardType { get; private set; }
}
