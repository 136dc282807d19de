/*
 * Turns player skills and game settings into move speeds, forces, angles and chances. Most
 * formulas interpolate linearly by skill relative to GameGlobals.SkillMax; swerve is cubic, and
 * heading and tackling multiply or subtract situational penalties. The skill inputs are not
 * clamped.
 */
using UnityEngine;
using System.Linq;
public static class StatCalculationsHelper
{
    /// <summary>
    /// When set, CalculateTackleSuccessRate returns 1 for any players.
    /// </summary>
    public static bool TutorialTackleOverride = false;
    public static float CalculateMoveSpeed(float speedSkill, float minMoveSpeed, float maxMoveSpeed, bool dribbling)
    {
        float dribblingSlowdown = dribbling ? GameSettings.Current.dribblingSlowdown : 1f;
        // Each point below SkillMax removes 10% of the range, so the minimum is reached ten points
        // below the maximum. Example: min 2 and max 4, three points below, give 4 - 0.6 = 3.4
        // before the dribbling factor.
        float speed = maxMoveSpeed - (GameGlobals.SkillMax - speedSkill) * 0.1f * (maxMoveSpeed - minMoveSpeed);
        return speed * dribblingSlowdown;
    }

    public static float CalculateSupportRunProbability(int skill, float min)
    {
        // Linear from min at skill 0 to 1 at SkillMax.
        return min + ((1f - min) * skill / GameGlobals.SkillMax);
    }

    public static float CalculateSlideForce(float speedSkill, float minSlideForce, float maxSlideForce)
    {
        // Uses the same 10%-per-point rule as CalculateMoveSpeed, without a dribbling factor.
        return maxSlideForce - (GameGlobals.SkillMax - speedSkill) * 0.1f * (maxSlideForce - minSlideForce);
    }

    public static float CalculateDribbleForce(float speedSkill)
    {
        // Dribbling is on here, so the slowdown is included before the 1.11 factor.
        float moveSpeed = CalculateMoveSpeed(speedSkill, GameSettings.Current.minMoveSpeed, GameSettings.Current.maxMoveSpeed, true);
        float dribbleForce = moveSpeed * 1.11f;

        return dribbleForce;
    }

    public static float CalculatePassForce(Vector2 destinationPoint, bool applyExtraForce = true)
    {
        float ballForce = Ball.Instance.ForceToCoverDistance(destinationPoint, Ball.Instance.Friction);

        // The extra factor applies only when requested and positive.
        return ballForce * (applyExtraForce && (GameSettings.Current.extraPassForceFactor > 0) ? GameSettings.Current.extraPassForceFactor : 1);
    }

    /// <summary>
    /// On the own half the draw is 75% High and 25% Middle. Inside the penalty area it is half
    /// Middle and half Low. Elsewhere it is about a third each of Low, Middle and High.
    /// </summary>
    public static Ball.EShotForce GetRandomShotForceLevel(bool onOwnHalf, bool insidePenaltyArea)
    {
        float chance = Random.Range(0f, 1f);
        Ball.EShotForce shotForceLevel = Ball.EShotForce.None;
        if (onOwnHalf == true)
        {
            if (chance < 0.75f)
                shotForceLevel = Ball.EShotForce.High;
            else
                shotForceLevel = Ball.EShotForce.Middle;
        }
        else
        {
            if (insidePenaltyArea == true)
            {
                if (chance < 0.5f)
                    shotForceLevel = Ball.EShotForce.Middle;
                else
                    shotForceLevel = Ball.EShotForce.Low;
            }
            else
            {
                if (chance < 0.33f)
                    shotForceLevel = Ball.EShotForce.Low;
                else if (chance < 0.67f)
                    shotForceLevel = Ball.EShotForce.Middle;
                else
                    shotForceLevel = Ball.EShotForce.High;
            }
        }

        return shotForceLevel;
    }

    public static float CalculateShotMaxRange(float strengthSkill, float rangeLowerBound, float rangeUpperBound)
    {
        // Linear from the lower bound at skill 0 to the upper bound at SkillMax;
        // CalculateShootForce uses the same mapping.
        float range = strengthSkill / GameGlobals.SkillMax;
        return rangeLowerBound + range * (rangeUpperBound - rangeLowerBound);
    }

    public static float CalculateShootForce(float strengthSkill, float lowerBound, float upperBound)
    {
        float range = strengthSkill/GameGlobals.SkillMax;
        return lowerBound + range * (upperBound - lowerBound);
    }

    /// <summary>
    /// This uses a cubic function where field x refers to the technique skill and field y refers to the max curve
    /// Due to this being a cubic function, the swerve has a more dramatic increase as the skill goes up 
    /// </summary>
    public static float CalculateMaxSwerveAngle(float techniqueSkill, float minCurveAngle, float maxCurveAngle)
    {
        // Half of SkillMax gives 0.125, only an eighth of the extra angle.
        float x = Mathf.Pow(techniqueSkill, 3) / Mathf.Pow(GameGlobals.SkillMax, 3);
        return minCurveAngle + (x * (maxCurveAngle - minCurveAngle));
    }

    public static float CalculateHeadingForce(Player header, Vector2 headingDirection, float headingSkill, float maxHeadingForce, float timeDiff)
    {
        // The force loses 10% per unit of timeDiff and 10% per opponent within ThreatDistance. The
        // direction factor runs from 0.6 (facing away) to 1.1 (facing the target) for unit
        // vectors. Example: facing the target with one opponent and no delay gives 1.1 * 0.9 =
        // 0.99. The product is floored at 0.5, and each skill point below SkillMax removes 5%.
        float accumulatedForceFactor = 1 - (timeDiff * 0.1f);

        bool player1Collision;
        int numberOfOpponentsInVicinity = CollisionChecker.Instance.CheckOpponentsInVicinity(header, Player.ThreatDistance, out player1Collision);

        float opponentForceFactor = 1f - 0.1f * numberOfOpponentsInVicinity;

        float directionDot = Vector2.Dot(headingDirection, header.FacingDirection);
        float directionForceFactor = 0.85f + 0.25f * directionDot;

        float forceFactor = Mathf.Max(0.5f, directionForceFactor * opponentForceFactor * accumulatedForceFactor);

        return maxHeadingForce * (1 - (GameGlobals.SkillMax - headingSkill) * 0.05f) * forceFactor;
    }

    public static float CalculateTackleSuccessRate(Player tackler, Player ballHolder, out float tackleAngle)
    {
        // Subtracts 10 for each of strength and technique that exceeds the tackler's tackling
        // skill. The facing angle in degrees then costs 60 under 45, 30 under 135, and 10
        // otherwise. Example: both shortfalls at 30 degrees give 20, returned as 0.2.
        float successRate = 100f;

        if (tackler.TacklingSkill < ballHolder.StrengthSkill)
            successRate -= 10;
        if (tackler.TacklingSkill < ballHolder.TechniqueSkill)
            successRate -= 10;

        tackleAngle = Vector2.Angle(tackler.FacingDirection, ballHolder.FacingDirection);

        if (tackleAngle < 45)
        {
            successRate -= 60;
        }
        else if (tackleAngle < 135)
        {
            successRate -= 30;
        }
        else
        {
            successRate -= 10;
        }

        return TutorialTackleOverride ? 1.0f : successRate * 0.01f;
    }

    public static float CalculateNudgeForce(float tacklerStrength, float victimStrength, float minNudgeForce, float maxNudgeForce)
    {
        // Each point of strength advantage adds 10% of the range; a weaker tackler gets less than
        // the minimum.
        return minNudgeForce + (tacklerStrength - victimStrength) * 0.1f * (maxNudgeForce - minNudgeForce);
    }

    public static float CalculateGoalKickForce(float techniqueSkill, float min, float max)
    {
        // Linear from min at skill 0 to max at SkillMax.
        float fac = techniqueSkill / GameGlobals.SkillMax;

        return min + fac * (max - min);
    }
}
