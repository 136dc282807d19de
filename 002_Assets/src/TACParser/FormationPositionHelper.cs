/*
 * Sorts formation positions into attacking, midfield and defending lines plus a separate wing
 * flag, parses position text, and supplies comparison functions for sorting lists. The groups
 * overlap: GK counts as defending, and wide positions such as LB or RW are both wing and in a line
 * group. Benched is in no group. The comparers build on the group checks and test GK before the
 * line checks, because GK would otherwise match defenders.
 */
using System;
using System.Collections.Generic;

public static class FormationPositionHelper
{
    /// <summary>
    /// Each Get*Positions call builds a new list from every enum value, in the ascending value
    /// order that Enum.GetValues returns.
    /// </summary>
    public static List<EFormationPosition> GetAttackingPositions()
    {
        List<EFormationPosition> ret = new List<EFormationPosition>();
        EFormationPosition[] allPositions = (EFormationPosition[])Enum.GetValues(typeof(EFormationPosition));
        foreach (EFormationPosition position in allPositions)
            if (IsPositionAttacking(position))
                ret.Add(position);
        return ret;
    }
    public static List<EFormationPosition> GetMidfieldPositions()
    {
        List<EFormationPosition> ret = new List<EFormationPosition>();
        EFormationPosition[] allPositions = (EFormationPosition[])Enum.GetValues(typeof(EFormationPosition));
        foreach (EFormationPosition position in allPositions)
            if (IsPositionMidfield(position))
                ret.Add(position);
        return ret;
    }
    public static List<EFormationPosition> GetDefendingPositions()
    {
        List<EFormationPosition> ret = new List<EFormationPosition>();
        EFormationPosition[] allPositions = (EFormationPosition[])Enum.GetValues(typeof(EFormationPosition));
        foreach (EFormationPosition position in allPositions)
            if (IsPositionDefending(position))
                ret.Add(position);
        return ret;
    }
    public static bool IsPositionAttacking(EFormationPosition position)
    {
        switch (position)
        {
            case EFormationPosition.LF:
            case EFormationPosition.LSS:
            case EFormationPosition.LW:
            case EFormationPosition.RF:
            case EFormationPosition.RSS:
            case EFormationPosition.RW:
            case EFormationPosition.SS:
            case EFormationPosition.CF:
            case EFormationPosition.LCF:
            case EFormationPosition.RCF:
                return true;
            default:
                return false;
        }
    }
    /// <summary>
    /// GK is included unless ignoreGK is true, which leaves only outfield defenders.
    /// </summary>
    public static bool IsPositionDefending(EFormationPosition position, bool ignoreGK = false)
    {
        if (ignoreGK && position == EFormationPosition.GK)
            return false;
        switch (position)
        {
            case EFormationPosition.CB:
            case EFormationPosition.GK:
            case EFormationPosition.LB:
            case EFormationPosition.LCB:
            case EFormationPosition.LWB:
            case EFormationPosition.RB:
            case EFormationPosition.RCB:
            case EFormationPosition.RWB:
            case EFormationPosition.SW:
                return true;
            default:
                return false;
        }
    }
    public static bool IsPositionMidfield(EFormationPosition position)
    {
        switch (position)
        {
            case EFormationPosition.LDM:
            case EFormationPosition.DM:
            case EFormationPosition.RDM:
            case EFormationPosition.LM:
            case EFormationPosition.LCM:
            case EFormationPosition.CM:
            case EFormationPosition.RCM:
            case EFormationPosition.RM:
            case EFormationPosition.LAM:
            case EFormationPosition.AM:
            case EFormationPosition.RAM:
                return true;
            default:
                return false;
        }
    }
    public static bool IsPositionWing(EFormationPosition position)
    {
        switch (position)
        {
            case EFormationPosition.LB:
            case EFormationPosition.RM:
            case EFormationPosition.LM:
            case EFormationPosition.RWB:
            case EFormationPosition.LWB:
            case EFormationPosition.RB:
            case EFormationPosition.RW:
            case EFormationPosition.LW:
            case EFormationPosition.RF:
            case EFormationPosition.LF:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// GK only matches GK, so GK and CB are not in one category even though both are defending. CB
    /// and LWB are in one category. Benched with Benched is not, because neither is in any group.
    /// </summary>
    public static bool IsPositionsInSameCategory(EFormationPosition pos1, EFormationPosition pos2)
    {
        if (pos1 == EFormationPosition.GK || pos2 == EFormationPosition.GK)
        {
            if (pos1 != pos2)
                return false;
        }
        return ((IsPositionAttacking(pos1) && IsPositionAttacking(pos2)) || (IsPositionMidfield(pos1) && IsPositionMidfield(pos2)) || (IsPositionDefending(pos1) && IsPositionDefending(pos2)));
    }

    public static EFormationPosition ParseFormationPosition(string position)
    {
        // Matches member names case-insensitively, and Enum.Parse also accepts numeric strings.
        // Null or empty input raises an ArgumentException subtype too, so it falls through to the
        // aliases and comes back as Benched.
        try { return (EFormationPosition)Enum.Parse(typeof(EFormationPosition), position, true); }
        catch (ArgumentException)
        {
            // Aliases are matched case-sensitively; any other unknown token becomes Benched.
            if (position == "ST")
                return EFormationPosition.CF;
            if (position == "CMF")
                return EFormationPosition.CM;
            if (position == "AMF")
                return EFormationPosition.AM;
            if (position == "DMF")
                return EFormationPosition.DM;
            else
                return EFormationPosition.Benched;
        }
    }

    /// <summary>
    /// Sorts UI rows by the player each row shows.
    /// </summary>
    public static int LeftOverSort(UIFormationRow row1, UIFormationRow row2)
    {
        return LeftOverSort(row1.PlayerInfo, row2.PlayerInfo);
    }
    /// <summary>
    /// Orders GK first, then defenders, midfielders, attackers, and last any position in no group.
    /// Within one group, players sort by BestPosition value. Players sharing a position sort by
    /// skill sum, highest first: with sums 300 and 250, 250.CompareTo(300) gives -1, so the 300
    /// player leads.
    /// </summary>
    public static int LeftOverSort(PlayerData row1, PlayerData row2)
    {
        EFormationPosition row1Pos = row1.BestPosition;
        EFormationPosition row2Pos = row2.BestPosition;

        if (IsPositionsInSameCategory(row1Pos, row2Pos))
        {
            if (row1Pos == row2Pos)
                return row2.GetSkillSum().CompareTo(row1.GetSkillSum());
            return row1Pos.CompareTo(row2Pos);
        }

        // Reached only across groups. GK is tested before the defending check because GK also
        // counts as defending.
        if (row1Pos == EFormationPosition.GK)
            return -1;
        if (row2Pos == EFormationPosition.GK)
            return 1;

        if (IsPositionDefending(row1Pos))
            return -1;
        if (IsPositionDefending(row2Pos))
            return 1;
        if (IsPositionMidfield(row1Pos))
            return -1;
        if (IsPositionMidfield(row2Pos))
            return 1;
        if (IsPositionAttacking(row1Pos))
            return -1;
        if (IsPositionAttacking(row2Pos))
            return 1;

        return 0;
    }

    /// <summary>
    /// Fielded players come first by ascending PitchIndex, then benched players. A player on the
    /// GoalKeeper index sorts after both.
    /// </summary>
    public static int PlayerSort(PlayerData row1, PlayerData row2)
    {
        if (row1 == null && row2 == null)
        {
            return 0;
        }
        if (row1 == null || row2 == null)
        {
            return -1;
        }
        if (row1.DynamicInfo.PitchIndex == EPitchIndex.GoalKeeper)
        {
            return 1;
        }
        if (row2.DynamicInfo.PitchIndex == EPitchIndex.GoalKeeper)
        {
            return -1;
        }
        // Among benched players, one whose best position is GK goes to the end. The rest follow
        // BestPosition value order.
        if (row1.DynamicInfo.PitchIndex == EPitchIndex.Benched && row2.DynamicInfo.PitchIndex == EPitchIndex.Benched)
        {
            if (row1.BestPosition == EFormationPosition.GK)
            {
                return 1;
            }
            if (row2.BestPosition == EFormationPosition.GK)
            {
                return -1;
            }
            return row1.BestPosition.CompareTo(row2.BestPosition);
        }
        //! row2 is benched, row1 is not
        else if (row2.DynamicInfo.PitchIndex == EPitchIndex.Benched)
        {
            return -1;
        }
        //! row1 is benched, row2 is not
        else if (row1.DynamicInfo.PitchIndex == EPitchIndex.Benched)
        {
            return 1;
        }
        else
        {
            return row1.DynamicInfo.PitchIndex.CompareTo(row2.DynamicInfo.PitchIndex);
        }
    }
}
