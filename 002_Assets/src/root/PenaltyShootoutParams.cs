/*
 * Pairs the kicking team with its target goal, positioned at that goal's penalty spot.
 */
using UnityEngine;

public class PenaltyShootoutParams : TeamAndPositionParams
{
    public PenaltyShootoutParams(Team team, Goal targetGoal)
        : base(team, targetGoal.PenaltySpot)
    {
        TargetGoal = targetGoal;
    }

    public Goal TargetGoal { get; private set; }
}
