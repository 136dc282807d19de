/// <summary>
/// A player's slot in a formation: the ten outfield slots in formation order, the goalkeeper's (index 10 of a
/// formation's positions) and the bench.
/// </summary>
public enum EPitchIndex
{
    Player1 = 0,
    Player2,
    Player3,
    Player4,
    Player5,
    Player6,
    Player7,
    Player8,
    Player9,
    Player10,
    /// <summary>
    /// Set to 10 explicitly, so the ten outfield slots keep 0 to 9.
    /// </summary>
    GoalKeeper = 10,
    Benched = 11
}
