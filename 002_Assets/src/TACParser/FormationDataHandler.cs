/*
 * Assigns a team's players to the pitch slots of one FormationData. m_takenIndices records every
 * slot the Find methods have claimed, so none is handed out twice until Reset clears it.
 * UpdateTeamPlayers picks one of three paths. Saved team data can be applied and each player's
 * slot then mapped to a position. Players can be re-placed greedily by their current position.
 * Otherwise each player's start position is copied directly.
 */
using System.Collections.Generic;

public class FormationDataHandler
{
    private List<int> m_takenIndices = new List<int>();
    private FormationData m_data;

    public FormationDataHandler(FormationData data)
    {
        m_data = data;
    }

    public EFormationType FormationType { get { return m_data.FormationType; } }

    public void Reset()
    {
        m_takenIndices.Clear();
    }

    /// <summary>
    /// Scans column by column across all slots, so a slot that lists the position first beats one
    /// that lists it only as an alternative. The outer bound is MaxColumns, which stays 0 until
    /// m_data.Indices has been read once. A match claims the slot.
    /// </summary>
    public bool FindPitchIndex(EFormationPosition position, out int pitchIndex)
    {
        for (int i = 0; i < m_data.MaxColumns; ++i)
	    {
            for (int j = 0; j < m_data.Indices.Count; ++j)
            {
                FormationData.IndexData indexData = m_data.Indices[j];
                if(indexData.Contains(position, i) && !m_takenIndices.Contains(indexData.pitchIndex))
                {
                    m_takenIndices.Add(indexData.pitchIndex);
                    pitchIndex = indexData.pitchIndex;
                    return true;
                }
            }
	    }
        pitchIndex = -1;
        return false;
    }

    /// <summary>
    /// Takes the first unclaimed slot in list order; with slots 0 and 1 taken it returns 2 and
    /// claims it.
    /// </summary>
    public bool FindFirstFreePitchIndex(out int pitchIndex)
    {
        for (int j = 0; j < m_data.Indices.Count; ++j)
        {
            FormationData.IndexData indexData = m_data.Indices[j];
            if (!m_takenIndices.Contains(indexData.pitchIndex))
            {
                m_takenIndices.Add(indexData.pitchIndex);
                pitchIndex = indexData.pitchIndex;
                return true;
            }
        }
        pitchIndex = -1;
        return false;
    }

    /// <summary>
    /// pitchIndex is used as a list position, which matches each slot's own pitchIndex because
    /// ReadIndices numbers slots by position. It must be non-negative.
    /// </summary>
    public bool FindBestPosition(int pitchIndex, out EFormationPosition position)
    {
        if(pitchIndex >= m_data.Indices.Count)
        {
            position = EFormationPosition.Benched;
            return false;
        }
        position = m_data.Indices[pitchIndex].positions[0];
        return true;
    }

    public void UpdateTeamPositions(Team team, TeamFormationData formationData)
    {
        // With no saved data, the players' existing PitchIndex values are mapped as they stand.
        if(formationData != null)
        {
            formationData.UpdateTeamFromData(team);
        }
        for (int i = 0; i < team.Info.Players.Count; ++i)
        {
            EFormationPosition position;
            if (FindBestPosition((int)team.Info.Players[i].DynamicInfo.PitchIndex, out position))
            {
                team.Info.Players[i].DynamicInfo.CurrentPosition = position;
                continue;
            }
            // A PitchIndex outside the formation benches the player in both fields.
            team.Info.Players[i].DynamicInfo.CurrentPosition = EFormationPosition.Benched;
            team.Info.Players[i].DynamicInfo.PitchIndex = EPitchIndex.Benched;
        }
    }

    public void UpdateTeamPositions(Team team)
    {
        // Sorting a copy by PitchIndex lets lower-indexed players claim slots first while
        // team.Info.Players keeps its order. List.Sort is not stable, so ties may come out in
        // either order. Taken slots are not cleared here, so earlier claims on this handler still
        // count.
        List<PlayerData> retainingList = new List<PlayerData>(team.Info.Players);
        System.Comparison<PlayerData> comparison = (PlayerData p1, PlayerData p2) => { return p1.DynamicInfo.PitchIndex.CompareTo(p2.DynamicInfo.PitchIndex); };
        retainingList.Sort(comparison);
        for (int j = 0; j < retainingList.Count; ++j)
        {
            int pitchIndex;
            if(retainingList[j].DynamicInfo.CurrentPosition == EFormationPosition.Benched)
            {
                retainingList[j].DynamicInfo.PitchIndex = EPitchIndex.Benched;
            }
            else
            {
                //! Find previous position in formation
                EFormationPosition position;
                // With slots [GK, CB, CB], two CB players get slot 1 and then slot 2, because slot
                // 1 is taken by the second search. If no slot matches, any free slot is used, and
                // with none left the player is benched.
                if (FindPitchIndex(retainingList[j].DynamicInfo.CurrentPosition, out pitchIndex) && FindBestPosition(pitchIndex, out position))
                {
                    retainingList[j].DynamicInfo.CurrentPosition = position;
                    retainingList[j].DynamicInfo.PitchIndex = (EPitchIndex)pitchIndex;
                }
                else if (FindFirstFreePitchIndex(out pitchIndex) && FindBestPosition(pitchIndex, out position))
                {
                    retainingList[j].DynamicInfo.CurrentPosition = position;
                    retainingList[j].DynamicInfo.PitchIndex = (EPitchIndex)pitchIndex;
                }
                else
                {
                    retainingList[j].DynamicInfo.CurrentPosition = EFormationPosition.Benched;
                    retainingList[j].DynamicInfo.PitchIndex = EPitchIndex.Benched;
                }
            }
            
        }
    }

    public static void UpdateTeamPlayers(Team team, EFormationType formationType)
    {
        FormationDataHandler fdh = null;
        TeamFormationData tfd = null;
        // Only player-controlled teams get saved data and a handler. CreateHandler returns null
        // for an unmapped type, which drops to the fallback path. The handler is new, so its
        // taken-slot set starts empty.
        if (team.IsPlayerControlled)
        {
            tfd = TeamFormationData.Load(team.Info.id, formationType);
            fdh = TeamManager.Instance.FormationMappings.CreateHandler(formationType);
        }

        if (fdh != null && tfd != null)
        {
            fdh.UpdateTeamPositions(team, tfd);
            team.Info.DoAutoBestSetup(false, true);
        }
        else if (fdh != null)
        {
            fdh.UpdateTeamPositions(team);
        }
        else
        {
            // Fallback path: a GK start goes to the GoalKeeper index and Benched stays benched.
            // Every other player gets the next index from Player1 upward, in list order.
            EPitchIndex indexCounter = EPitchIndex.Player1;
            foreach (PlayerData player in team.Info.Players)
            {
                if (player.StartPosition == EFormationPosition.GK)
                {
                    player.DynamicInfo.CurrentPosition = player.StartPosition;
                    player.DynamicInfo.PitchIndex = EPitchIndex.GoalKeeper;

                }
                else if (player.StartPosition == EFormationPosition.Benched)
                {
                    player.DynamicInfo.CurrentPosition = EFormationPosition.Benched;
                    player.DynamicInfo.PitchIndex = EPitchIndex.Benched;
                }
                else
                {
                    player.DynamicInfo.CurrentPosition = player.StartPosition;
                    player.DynamicInfo.PitchIndex = indexCounter++;
                }
            }
        }
    }
}
