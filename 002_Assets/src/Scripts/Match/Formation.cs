/*
 * Describes a team's outfield formation as a nested map from position key to pitch index to Cell.
 * GenerateFormationFromTeam names the formation from position counts. It then merges each player's
 * role cells into the formation under that player's pitch index.
 */
using System.Collections.Generic;

public class Formation
{
    #region public
    public Formation(string name) : this(name, new Dictionary<int, System.Collections.Generic.Dictionary<int, Cell>>())
    {
    }

    /// <summary>
    /// Stores the given dictionary itself, so later updates also show up in the caller's
    /// dictionary.
    /// </summary>
    public Formation(string name, Dictionary<int, System.Collections.Generic.Dictionary<int, Cell>> cellMapping)
    {
        Type = FormationData.GetTypeFromName(name);
        m_cellMapping = cellMapping;
    }

    public Dictionary<int, System.Collections.Generic.Dictionary<int, Cell>> CellMapping
    {
        get { return m_cellMapping; }
    }

    public EFormationType Type { get; private set; }

    /// <summary>
    /// Merges cells in; an existing entry with the same key and pitch index is overwritten, and
    /// other entries are kept.
    /// </summary>
    public void UpdatePositionData(int pitchIndex, Dictionary<int, Cell> positionCellMapping)
    {
        foreach (int pos in positionCellMapping.Keys) //foreach unit
        {
            if (!m_cellMapping.ContainsKey(pos))
            {
                m_cellMapping[pos] = new Dictionary<int, Cell>();
            }
            m_cellMapping[pos][pitchIndex] = positionCellMapping[pos]; //save cell corresponding to pitchIndex
        }
    }

    /// <summary>
    /// Generate a formation out of a team
    /// </summary>
    /// <param name="team"></param>
    /// <returns></returns>
    public static Formation GenerateFormationFromTeam(Team team)
    {
        var playerData = GetStartingPlayersOfTeam(team);
        var formationName = GetFormationNameFromTeam(playerData); //get formation
        var formation = new Formation(formationName);
        // Benched players get pitch indices 0, 1, 2 and so on, in list order.
        int benchPitchCellAssignementIncrement = 0;
        foreach (var player in playerData) //update data for each player
        {
            var playerRoleData = FormationData.GetFormationRoleData(player.StartPosition); //get asset containing values for selected formation
            int pitchIndex;
            if (player.DynamicInfo.PitchIndex == EPitchIndex.Benched)
                pitchIndex = benchPitchCellAssignementIncrement++;
            else
                pitchIndex = (int)player.DynamicInfo.PitchIndex;
            formation.UpdatePositionData(pitchIndex, TACParser.LoadFormationRoleAsset(playerRoleData));
        }
        return formation;
    }

    /// <summary>
    /// Goalkeepers and players with an Unknown start position are left out, so only outfield
    /// players are counted.
    /// </summary>
    private static List<PlayerData> GetStartingPlayersOfTeam(Team team)
    {
        var playerData = new List<PlayerData>();
        foreach (var playerInfo in team.Info.Players)
        {
            if (playerInfo.StartPosition == EFormationPosition.GK || playerInfo.StartPosition == EFormationPosition.Unknown) continue;
            playerData.Add(playerInfo);
        }

        return playerData;
    }

    public static string GetFormationNameFromTeam(Team team)
    {
        return GetFormationNameFromTeam(GetStartingPlayersOfTeam(team));
    }

    /// <summary>
    /// Any position that is neither attacking nor midfield counts as a defender; 4 defenders, 4
    /// midfielders and 2 attackers give "4-4-2".
    /// </summary>
    private static string GetFormationNameFromTeam(List<PlayerData> startingPlayers)
    {
        var defenders = 0;
        var midfielders = 0;
        var attackers = 0;

        foreach (var playerInfo in startingPlayers)
        {
            if (FormationPositionHelper.IsPositionAttacking(playerInfo.StartPosition))
            {
                ++attackers;
            }
            else if (FormationPositionHelper.IsPositionMidfield(playerInfo.StartPosition))
            {
                ++midfielders;
            }
            else
            {
                ++defenders;
            }
        }

        return string.Format("{0}-{1}-{2}", defenders, midfielders, attackers);
    }
    #endregion

    #region private
    /// <summary>
    /// The outer key comes from the role asset's keys, and the inner key is the pitch index.
    /// </summary>
    private Dictionary<int, System.Collections.Generic.Dictionary<int, Cell>> m_cellMapping = new Dictionary<int, System.Collections.Generic.Dictionary<int, Cell>>(); //dict pos => cells
    #endregion
}
