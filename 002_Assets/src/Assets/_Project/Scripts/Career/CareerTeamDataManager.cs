/*
 * Serves team lookups for career mode from an in-memory cache, and hands each query to
 * DatabaseManager whenever no instance is registered. Prepare registers the instance and
 * FreeMemory drops both caches and unregisters it, so lookups made afterwards go straight to the
 * database. The basic team list is loaded in full on first use, while full team data is cached one
 * team at a time as it is requested. Filler teams are looked up in FillerTeams first. In career
 * mode the player's own team object is swapped in for the matching entry.
 */
using System.Collections.Generic;

public class CareerTeamDataManager : MemoryCacher
{
    /// <summary>
    /// Every team from the database, loaded all at once by CacheTeams.
    /// </summary>
    List<TeamData> cachedTeams;
    /// <summary>
    /// Full team data, added one team per successful database fetch.
    /// </summary>
    List<FullTeamData> cachedFullTeams;
    static CareerTeamDataManager Instance = null;

    public override void Prepare()
    {
        Instance = this;
    }

    void CacheTeams(bool force = false)
    {
        // Passing force reloads the list even when it is already cached.
        if (cachedTeams == null || force)
        {
            cachedTeams = DatabaseManager.Instance.GetAllTeams();
            // Runs on the cache itself, so in career mode the cached list holds the player's team
            // object.
            ReplaceTeamWithPlayerTeam(ref cachedTeams);
        }
    }

    public override void FreeMemory()
    {
        if (cachedTeams != null)
        {
            cachedTeams.Clear();
            cachedTeams = null;
        }

        if (cachedFullTeams != null)
        {
            cachedFullTeams.Clear();
            cachedFullTeams = null;
        }

        Instance = null;
    }

    public static TeamData GetTeam(TeamCompetitionMapping mapping)
    {
        if (CareerManager.InCareer && CareerManager.PlayerData.TeamId == mapping.teamId)
        {
            return CareerManager.PlayerData.Team;
        }

        if (Instance == null)
        {
            return DatabaseManager.Instance.GetTeam(mapping);
        }

        var team = mapping.isFillerTeam ? GetFillerTeam(mapping.teamId) : GetTeam(mapping.teamId);

        if (team == null)
        {
            UnityEngine.Debug.LogError("Failed to find team from mapping: " + mapping.ToString());
            return null;
        }

        // This sets the flag on the returned object, which may be the same instance held in the
        // cache or in FillerTeams.
        team.isFillerTeam = mapping.isFillerTeam;

        return team;
    }

    public static TeamData GetTeam(int teamId)
    {
        // Id 0 never reaches the cache or the database; a new placeholder team is built on each
        // call.
        if (teamId == 0)
        {
            return new TeamData() { id = 0, name = "Footy", leagueRank = 0 };
        }

        if (CareerManager.InCareer && CareerManager.PlayerData.TeamId == teamId)
        {
            return CareerManager.PlayerData.Team;
        }

        if (Instance == null)
        {
            return DatabaseManager.Instance.GetTeam(teamId);
        }

        if (TeamData.IsFillerTeam(teamId))
        {
            return GetFillerTeam(teamId);
        }

        Instance.CacheTeams();

        // Returns null, after logging, when the id is not in the cache.
        var team = Instance.cachedTeams.Find(t => { return t.id == teamId; });

        if (team == null)
        {
            UnityEngine.Debug.LogError("Failed to find team from id: " + teamId);
        }

        return team;
    }

    public static List<TeamData> GetTeams(List<int> teamIds)
    {
        List<TeamData> teams = null;

        if (Instance == null)
        {
            teams = DatabaseManager.Instance.GetTeams(teamIds);
        }
        else
        {
            Instance.CacheTeams();
            // A count mismatch is logged, but the partial list is still returned.
            teams = Instance.cachedTeams.FindAll(t => { return teamIds.Contains(t.id); });
            if (teams.Count != teamIds.Count)
            {
                UnityEngine.Debug.LogError("Failed to get all teams!");
            }
        }

        ReplaceTeamWithPlayerTeam(ref teams);

        return teams;
    }

    public static FullTeamData GetFullTeamData(int teamId)
    {
        if (CareerManager.InCareer && CareerManager.PlayerData.TeamId == teamId)
        {
            return CareerManager.PlayerData.Team;
        }

        if (Instance == null)
        {
            return DatabaseManager.Instance.GetFullTeamData(teamId);
        }

        if (TeamData.IsFillerTeam(teamId))
        {
            return GetFillerFullTeamData(teamId);
        }

        return GetStaticFullTeamData(teamId);
    }

    /// <summary>
    /// Called only after GetFullTeamData has checked Instance, since Instance is used without a
    /// null check. Failed fetches are not cached, so each later request for that id goes to the
    /// database again.
    /// </summary>
    static FullTeamData GetStaticFullTeamData(int teamId)
    {
        if (Instance.cachedFullTeams != null)
        {
            var staticTeam = Instance.cachedFullTeams.Find(t => { return t.id == teamId; });

            if (staticTeam != null)
            {
                return staticTeam;
            }
        }

        var fullData = DatabaseManager.Instance.GetStaticFullTeamData(teamId);

        if (fullData != null)
        {
            if (Instance.cachedFullTeams == null)
            {
                Instance.cachedFullTeams = new List<FullTeamData>();
            }

            Instance.cachedFullTeams.Add(fullData);
        }
        else
        {
            UnityEngine.Debug.LogError("Failed to get static full data from ID: " + teamId);
        }

        return fullData;
    }

    /// <summary>
    /// A negative countryId or leagueRank matches any value, and a negative ignoreTeamId excludes
    /// no team. numTeams of -1 means no limit.
    /// </summary>
    public static List<TeamData> GetTeamsByLeagueRank(int countryId, int leagueRank, int ignoreTeamId = -1, int numTeams = -1, bool randomOrder = false)
    {
        List<TeamData> teams = null;

        if (Instance == null)
        {
            teams = DatabaseManager.Instance.GetTeamsByLeagueRank(countryId, leagueRank, ignoreTeamId, numTeams, randomOrder);
        }
        else
        {
            Instance.CacheTeams();
            if (countryId < 0 && leagueRank < 0)
            {
                teams = Instance.cachedTeams.FindAll(t => { return ignoreTeamId < 0 || t.id != ignoreTeamId; });
            }
            else if (countryId < 0)
            {
                teams = Instance.cachedTeams.FindAll(t => { return t.leagueRank == leagueRank && (ignoreTeamId < 0 || t.id != ignoreTeamId); });
            }
            else if (leagueRank < 0)
            {
                teams = Instance.cachedTeams.FindAll(t => { return t.countryId == countryId && (ignoreTeamId < 0 || t.id != ignoreTeamId); });
            }
            else
            {
                teams = Instance.cachedTeams.FindAll(t => { return t.leagueRank == leagueRank && t.countryId == countryId && (ignoreTeamId < 0 || t.id != ignoreTeamId); });
            }

            // The shuffle runs before truncation, so a limit with randomOrder yields a random
            // subset and not the first teams found.
            if (randomOrder)
            {
                teams.Shuffle();
            }

            // Example: 20 matches with numTeams 6 gives RemoveRange(6, 14), which keeps the first
            // 6.
            if (numTeams > -1 && teams.Count > numTeams)
            {
                teams.RemoveRange(numTeams, teams.Count - numTeams);
            }
        }

        ReplaceTeamWithPlayerTeam(ref teams);

        return teams;
    }

    /// <summary>
    /// Builds the whole filtered list only to count it, with no limit applied.
    /// </summary>
    public static int CountTeamsByLeagueRank(int countryId, int leagueRank, int ignoreTeamId = -1)
    {
        return GetTeamsByLeagueRank(countryId, leagueRank, ignoreTeamId).Count;
    }

    static TeamData GetFillerTeam(int teamId)
    {
        // Filler teams already loaded in memory are preferred, and the database is used only when
        // the id is not found there.
        if (FillerTeams.AllFullTeams.Count > 0)
        {
            var fillerTeam = FillerTeams.AllFullTeams.Find(t => { return t.id == teamId; });
            if (fillerTeam != null)
            {
                return fillerTeam;
            }
        }

        return DatabaseManager.Instance.GetFillerTeam(teamId);
    }

    static FullTeamData GetFillerFullTeamData(int teamId)
    {
        if (FillerTeams.AllFullTeams.Count > 0)
        {
            var fillerTeam = FillerTeams.AllFullTeams.Find(t => { return t.id == teamId; });
            if (fillerTeam != null)
            {
                return fillerTeam;
            }
        }

        return DatabaseManager.Instance.GetFillerFullTeamData(teamId);
    }

    /// <summary>
    /// Takes the list by reference and changes it in place. The player's team is appended at the
    /// end, so its position in the list changes.
    /// </summary>
    static void ReplaceTeamWithPlayerTeam(ref List<TeamData> teams)
    {
        if (!CareerManager.InCareer)
        {
            return;
        }

        var compareTeam = teams.Find(t => { return t.id == CareerManager.PlayerData.TeamId; });
        // The reference comparison skips lists that already hold the player's own object, for
        // example the cache after CacheTeams.
        if (compareTeam == null || (object)compareTeam == (object)CareerManager.PlayerData.Team)
        {
            return;
        }

        teams.Remove(compareTeam);
        teams.Add(CareerManager.PlayerData.Team);
    }
}
