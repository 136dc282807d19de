using UnityEngine;

/// <summary>
/// sequence parameters for GoalCelebrationSequence. Inherits teamparams and can contain optional goalshooter info
/// </summary>
public class GoalCelebrationParams : TeamAndPositionParams
{
    public GoalCelebrationParams(Team team, Vector2 position, Player goalShooter) : base(team, position)
    {
        GoalShooter = goalShooter;
    }

    /// <summary>
    /// Optional shooter info, which can also be set after construction.
    /// </summary>
    public Player GoalShooter { get; set; }
}
