using UnityEngine;

public partial class Player
{
    /// <summary>
    /// Tries c_goalShotTests points across the middle of the goal mouth (c_shootingConeMinPercentage of its width),
    /// starting at a random one; true with the first that no opponent is likely to block.
    /// </summary>
    public bool ShotOnGoalPossible( Vector2 from, bool leftGoal, out Vector2 target, float shotForce)
    {
        Goal goal = leftGoal ? GameGlobals.Pitch.LeftGoal : GameGlobals.Pitch.RightGoal;
        float halfCone = goal.GoalFrame.width * 0.5f * c_shootingConeMinPercentage;
        // A random start, so a blocked first point does not always move the test to the same side.
        int first = UnityEngine.Random.Range( 0, c_goalShotTests);

        for ( int i = 0; i < c_goalShotTests; ++i)
        {
            // Spreads the tests evenly over 0..1; with 5 tests that is 0, 0.25, 0.5, 0.75, 1. With
            // a single test, t is 0/0 = NaN.
            float t = (float)((first + i) % c_goalShotTests) / (c_goalShotTests - 1);
            target = goal.GoalLineCenterPoint + new Vector2( Mathf.Lerp( -halfCone, halfCone, t), 0.0f);
            if ( m_team.IsShotSafe( from, target, shotForce))
            {
                return true;
            }
        }

        // On failure, the out value is the goal line's centre.
        target = goal.GoalLineCenterPoint;
        return false;
    }
}
