using UnityEngine;

/// <summary>
/// Judges the fouls of a match. (The card types only, so far: a player's dynamic info keeps the card he got.)
/// </summary>
public class FoulCheck : MonoBehaviour
{
    /// <summary>
    /// Stored in the save's PlayerDynamicSaveData table as numbers.
    /// </summary>
    public enum ECardType
    {
        None = 0,
        NoCard = None,
        YellowCard = 1,
        RedCard = 2
    }
}
