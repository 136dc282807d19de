/*
 * Builds placeholder teams for a cup from database rows and hands back lightweight TeamData
 * entries for them, while the full team objects wait in a static buffer until
 * SaveAllGeneratedTeams writes them to the database and empties it. Generate fetches exactly the
 * requested number of team rows, gives each one a descending id, collects one stored name per
 * player and applies it, and halves every player's skill. Generate may run several times before a
 * save, so the two id helpers start from the database's next free id and then step below any id
 * already used by buffered teams and players. This keeps ids from colliding across batches.
 */
using System.Collections.Generic;
using UnityEngine;

public class FillerPlayerName
{
    public string firstName { get; set; }
    public string lastName { get; set; }
}

public class FillerTeams : MonoBehaviour
{
    /// <summary>
    /// Full generated teams, including their players, held across Generate calls until
    /// SaveAllGeneratedTeams stores and clears them.
    /// </summary>
    static List<FillerTeamData> allFullTeams = new List<FillerTeamData>();
    public static List<FillerTeamData> AllFullTeams
    {
        get { return allFullTeams; }
    }

    public static List<TeamData> Generate(ECupType cupType, int numTeams, int competitionId, int countryId = -1)
    {
        List<FillerTeamData> fillerTeams = DatabaseManager.Instance.GetFillerTeams((int)cupType, numTeams, competitionId, countryId);
        // Returns null rather than a partial list when the database cannot supply exactly numTeams
        // rows.
        if (fillerTeams == null || fillerTeams.Count != numTeams)
        {
            Debug.LogError("Failed to get the amount of teams needed");
            return null;
        }

        List<TeamData> teams = new List<TeamData>();
        int numPlayers = 0;
        int teamId = GetFirstAvailableTeamId();
        foreach (var fillerTeam in fillerTeams)
        {
            // The value GetPlayers returns is summed to give the number of names that must be
            // fetched below.
            numPlayers += fillerTeam.GetPlayers(false, false);
            // Ids count downward from the first free id, so each team in the batch gets a
            // distinct, lower id.
            fillerTeam.id = teamId--;
            teams.Add(new TeamData { id = fillerTeam.id, name = "F: " + fillerTeam.name, leagueRank = fillerTeam.leagueRank, isFillerTeam = true });
        }

        List<FillerPlayerName> names = DatabaseManager.Instance.GetFillerPlayerNames(numPlayers, -1);
        if (names == null)
        {
            Debug.LogError("Failed to get filler names for players!");
            return null;
        }
        // The second loop uses one name per player by index, so fewer names than the counted
        // players would run past the end of the list.
        if (names.Count < numPlayers)
        {
            Debug.LogError("Not enough names retrieved!");
            return null;
        }

        int nameIndex = 0;
        int playerId = GetFirstAvailablePlayerId();
        foreach (var fillerTeam in fillerTeams)
        {
            foreach (PlayerData player in fillerTeam.Players)
            {
                FillerPlayerName name = names[nameIndex++];
                player.firstName = name.firstName;
                player.lastName = name.lastName;
                player.shirtName = string.Empty;
                player.id = playerId--;
                player.teamId = fillerTeam.id;
                // Scales each player's skill by half.
                player.ScaleSkill(0.5f);
            }
        }

        allFullTeams.AddRange(fillerTeams);
        return teams;
    }

    static int GetFirstAvailableTeamId()
    {
        int id = DatabaseManager.Instance.GetFirstAvailableFillerTeamId();
        foreach (var team in allFullTeams)
        {
            // Stepping one below any buffered id that is at or below the current candidate keeps
            // new ids clear of unsaved teams. For example, with a database value of -10 and
            // buffered ids -10 and -11, the result is -12.
            if (team.id <= id)
                id = team.id - 1;
        }
        return id;
    }

    static int GetFirstAvailablePlayerId()
    {
        int id = DatabaseManager.Instance.GetFirstAvailableFillerPlayerId();
        foreach (var team in allFullTeams)
        {
            foreach (PlayerData player in team.Players)
            {
                // Uses the same rule as GetFirstAvailableTeamId, applied across every buffered
                // player.
                if (player.id <= id)
                    id = player.id - 1;
            }
        }
        return id;
    }

    public static void SaveAllGeneratedTeams()
    {
        DatabaseManager.Instance.AddFillerTeams(allFullTeams);
        allFullTeams.Clear();
    }

    public enum ECupType
    {
        FA = 1,
        UEFA = 2,
        ChampionsLeague = 3
    }
}
