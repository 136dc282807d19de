/*
 * Holds competitions, team-to-competition mappings and promotion mappings in memory for career
 * mode, and reaches DatabaseManager directly whenever no instance has been prepared. Each static
 * accessor checks Instance: when it is null the query goes straight to the database; otherwise the
 * full table is loaded once and then filtered in memory. While an instance exists, new
 * team-competition mappings live only in the in-memory list until SaveTeamCompMappings rewrites
 * the table. Fixtures and standings are queued by the Add…ForSaving methods and written in one
 * batch by SaveAllFixtures and SaveAllStandings. Prepare turns caching on, and FreeMemory drops
 * every cache and queue.
 */
using System.Collections.Generic;
using UnityEngine;

public class CareerDataManager : MemoryCacher 
{
    /// <summary>
    /// Loaded with both database flags false, so it holds the non-first-season set with no
    /// visibility filter; visibility is filtered afterwards in memory.
    /// </summary>
    List<CompetitionData> competitions;
    List<TeamCompetitionMapping> mappings;
    List<CompetitionPromotionMapping> promotions;
    /// <summary>
    /// Null when nothing is queued. The list is created on the first add and set back to null after
    /// a save or FreeMemory.
    /// </summary>
    List<Fixtures> fixturesToSave;
    List<StandingsEntry> standingsToSave;

    public CareerDataManager()
    { }

    /// <summary>
    /// Set by Prepare and cleared by FreeMemory. While it is null, every static method below
    /// bypasses the caches and works on the database.
    /// </summary>
    private static CareerDataManager Instance = null;

    public override void Prepare()
    {
        Instance = this;
    }

    /// <summary>
    /// Loads only once. There is no force option, so the list stays as loaded until FreeMemory
    /// discards it.
    /// </summary>
    void CacheCompetitions()
    {
        if (competitions == null)
        {
            competitions = DatabaseManager.Instance.GetAllCompetitions(false, false);
        }
    }

    /// <summary>
    /// With force set, the list is reloaded from the database, and any in-memory additions not yet
    /// written by SaveTeamCompMappings are discarded.
    /// </summary>
    void CacheMappings(bool force = false)
    {
        if (mappings == null || force)
        {
            mappings = DatabaseManager.Instance.GetAllTeampCompetitionMappings();
        }
    }

    void CachePromotions()
    {
        if (promotions == null)
        {
            promotions = DatabaseManager.Instance.GetAllPromotions();
        }
    }

    /// <summary>
    /// Queued fixtures and standings that were never saved are lost here. Clearing Instance
    /// switches every static accessor back to direct database calls.
    /// </summary>
    public override void FreeMemory()
    {
        if (competitions != null)
        {
            competitions.Clear();
            competitions = null;
        }

        if (mappings != null)
        {
            mappings.Clear();
            mappings = null;
        }

        if (promotions != null)
        {
            promotions.Clear();
            promotions = null;
        }

        if (fixturesToSave != null)
        {
            fixturesToSave.Clear();
            fixturesToSave = null;
        }

        if (standingsToSave != null)
        {
            standingsToSave.Clear();
            standingsToSave = null;
        }

        Instance = null;
    }

    /// <summary>
    /// First-season requests always go to the database because the cache was loaded with
    /// isFirstSeason false. Without the visibility filter, the cached list object itself is
    /// returned, so a caller that changes it changes the cache.
    /// </summary>
    public static List<CompetitionData> GetAllCompetitions(bool isFirstSeason, bool onlyVisibleToUser = false, bool forceFromDB = false)
    {
        if (Instance == null || forceFromDB || isFirstSeason)
        {
            return DatabaseManager.Instance.GetAllCompetitions(isFirstSeason, onlyVisibleToUser);
        }

        Instance.CacheCompetitions();

        if (!onlyVisibleToUser)
        {
            return Instance.competitions;
        }

        return Instance.competitions.FindAll(c => c.isVisibleToUser == true);
    }

    /// <summary>
    /// Keeps competitions whose countryId is 0 as well as those of the given country; for example,
    /// countryId 5 keeps entries with 0 or 5. When isFirstSeason is true, the inner call still
    /// reads the database before this filter runs.
    /// </summary>
    public static List<CompetitionData> GetAllCompetitions(bool isFirstSeason, int countryId, bool onlyVisibleToUser = false, bool forceFromDB = false)
    {
        if (Instance == null || forceFromDB)
        {
            return DatabaseManager.Instance.GetAllCompetitions(isFirstSeason, countryId, onlyVisibleToUser);
        }

        return GetAllCompetitions(isFirstSeason, onlyVisibleToUser).FindAll(c => c.countryId == 0 || c.countryId == countryId);
    }

    /// <summary>
    /// Returns null when no cached competition has that id.
    /// </summary>
    public static CompetitionData GetCompetition(int competitionId)
    {
        if (Instance == null)
        {
            return DatabaseManager.Instance.GetCompetition(competitionId);
        }

        Instance.CacheCompetitions();

        return Instance.competitions.Find(c => c.id == competitionId);
    }

    /// <summary>
    /// The string ids are parsed only on the cached path, where Convert.ToInt32 throws on
    /// non-numeric text. Repeated ids do not repeat results, because the filter walks the cache.
    /// </summary>
    public static List<CompetitionData> GetCompetitions(string[] competitionIds)
    {
        if (Instance == null)
        {
            return DatabaseManager.Instance.GetCompetitions(competitionIds);
        }

        List<int> ids = new List<int>();
        foreach (string cid in competitionIds)
        {
            ids.Add(System.Convert.ToInt32(cid));
        }

        Instance.CacheCompetitions();

        return Instance.competitions.FindAll(c => ids.Contains(c.id));
    }

    /// <summary>
    /// Not cached; every call queries the database.
    /// </summary>
    public static CompetitionData GetPreseasonCompetition()
    {
        return DatabaseManager.Instance.GetPreseasonCompetition();
    }

    public static CompetitionData GetLowestCompetition(int countryId)
    {
        return DatabaseManager.Instance.GetLowestCompetition(countryId);
    }

    /// <summary>
    /// Returns the database set unioned with the competition id of every cached mapping.
    /// </summary>
    public static HashSet<int> GetOngoingCompetitions()
    {
        if (Instance == null)
        {
            return DatabaseManager.Instance.GetOngoingCompetitions();
        }

        // We can only get data for comps which are ongoing or regenerating.
        // We can't check that information, so check DB if something missing

        Instance.CacheMappings();

        HashSet<int> compIds = DatabaseManager.Instance.GetOngoingCompetitions();

        foreach (TeamCompetitionMapping mapping in Instance.mappings)
        {
            if (!compIds.Contains(mapping.competitionId))
            {
                compIds.Add(mapping.competitionId);
            }
        }

        return compIds;
    }

    /// <summary>
    /// A team mapped to several competitions, such as a league and a continental cup, yields only
    /// the first match in cache order, or null if there is none.
    /// </summary>
    public static TeamCompetitionMapping GetTeamCompetitionMapping(int teamId)
    {
        if (Instance == null)
        {
            return DatabaseManager.Instance.GetTeamCompetitionMapping(teamId);
        }

        Instance.CacheMappings();

        return Instance.mappings.Find(m => m.teamId == teamId);
    }

    /// <summary>
    /// An empty id list gives an empty result on the cached path.
    /// </summary>
    public static List<TeamCompetitionMapping> GetTeamCompetitionMappings(List<int> competitionIds)
    {
        if (Instance == null)
        {
            return DatabaseManager.Instance.GetTeamCompetitionMappings(competitionIds);
        }

        Instance.CacheMappings();

        return Instance.mappings.FindAll(m => competitionIds.Contains(m.competitionId));
    }

    public static List<TeamCompetitionMapping> GetTeamsOfOngoingCompetition(int competitionId)
    {
        if (Instance == null)
        {
            return DatabaseManager.Instance.GetTeamsOfOngoingCompetition(competitionId);
        }

        Instance.CacheMappings();

        return Instance.mappings.FindAll(m => m.competitionId == competitionId);
    }

    public static List<CompetitionPromotionMapping> GetPromotionsFromCompetition(int competitionId)
    {
        if (Instance == null)
        {
            return DatabaseManager.Instance.GetPromotionsFromCompetition(competitionId);
        }

        Instance.CachePromotions();

        // Filters the cached promotion table by source competition; the next method does the same
        // by target.
        return Instance.promotions.FindAll(p => p.promoteFromCompId == competitionId);
    }

    public static List<CompetitionPromotionMapping> GetPromotionsToCompetition(int competitionId)
    {
        if (Instance == null)
        {
            return DatabaseManager.Instance.GetPromotionsToCompetition(competitionId);
        }

        Instance.CachePromotions();

        return Instance.promotions.FindAll(p => p.promoteToCompId == competitionId);
    }

    /// <summary>
    /// Written straight to the database whether or not an instance exists; the result is whatever
    /// DatabaseManager.AddNextSeasonPromotions reports.
    /// </summary>
    public static bool AddNextSeasonPromotions(int teamId, int competitionId, bool continentalComp, int seasonNumber)
    {
        NextSeasonPromotionData data = new NextSeasonPromotionData();

        data.teamId = teamId;
        data.competitionId = competitionId;
        data.continentalCompetition = continentalComp;
        data.seasonNumber = seasonNumber;

        return DatabaseManager.Instance.AddNextSeasonPromotions(data);
    }

    public static List<NextSeasonPromotionData> GetNextSeasonPromotions(int seasonNumber, int competitionId)
    {
        return DatabaseManager.Instance.GetNextSeasonPromotions(seasonNumber, competitionId);
    }

    public static void RemoveNextSeasonPromotions(List<NextSeasonPromotionData> promotions)
    {
        DatabaseManager.Instance.DeleteObjects(promotions);
    }

    /// <summary>
    /// With an instance, the mapping is only appended to the cache and reaches the database through
    /// SaveTeamCompMappings. An existing team and competition pair is skipped on both paths.
    /// </summary>
    public static void AddTeamCompMapping(int teamId, int competitionId, bool continentalComp)
    {
        if (Instance != null)
        {
            Instance.CacheMappings();

            if (!IsTeamInCompetition(teamId, competitionId))
            {
                TeamCompetitionMapping mapping = new TeamCompetitionMapping();

                mapping.teamId = teamId;
                mapping.competitionId = competitionId;
                mapping.continentalCompetition = continentalComp;

                Instance.mappings.Add(mapping);
            }
        }
        else
        {
            if (!IsTeamInCompetition(teamId, competitionId))
            {
                DatabaseManager.Instance.AddTeamCompMapping(teamId, competitionId, continentalComp);
            }
        }
    }

    /// <summary>
    /// Merges by team and competition. A matching entry takes the incoming groupId and continental
    /// flag, and a new pair is added as the same object the caller passed. Without an instance,
    /// each mapping is updated or inserted in the database one at a time.
    /// </summary>
    public static void AddTeamCompMappings(List<TeamCompetitionMapping> mappings)
    {
        if (Instance != null)
        {
            Instance.CacheMappings();
        }

        foreach (TeamCompetitionMapping mapping in mappings)
        {
            if (Instance != null)
            {
                TeamCompetitionMapping existing = Instance.mappings.Find(m => m.teamId == mapping.teamId && m.competitionId == mapping.competitionId);

                if (existing != null)
                {
                    existing.groupId = mapping.groupId;
                    existing.continentalCompetition = mapping.continentalCompetition;
                }
                else
                {
                    Instance.mappings.Add(mapping);
                }
            }
            else
            {
                if (IsTeamInCompetition(mapping.teamId, mapping.competitionId))
                {
                    DatabaseManager.Instance.UpdateTeamCompMapping(mapping);
                }
                else
                {
                    DatabaseManager.Instance.AddTeamCompMapping(mapping);
                }
            }
        }
    }

    /// <summary>
    /// Replaces the whole mapping table with the cache contents: it deletes all rows and inserts
    /// the cached list inside a single transaction. If the cache was never loaded, nothing is
    /// written.
    /// </summary>
    public static void SaveTeamCompMappings()
    {
        if (Instance == null)
        {
            Debug.LogError("No instance!");
            return;
        }

        if (Instance.mappings != null)
        {
            DatabaseManager.Instance.m_dynamicDatabase.BeginTransaction();
            DatabaseManager.Instance.DeleteTeamCompMappings();
            DatabaseManager.Instance.InsertObjects(Instance.mappings);
            DatabaseManager.Instance.m_dynamicDatabase.Commit();
        }
    }

    /// <summary>
    /// Removes matching mappings from both the cache and the database. The returned count comes
    /// from the database, so in-memory mappings that were never saved are not counted.
    /// </summary>
    public static int DeleteTeamCompMappings(int competitionId)
    {
        if (Instance != null && Instance.mappings != null)
        {
            Instance.mappings.RemoveAll(m => m.competitionId == competitionId);
        }

        return DatabaseManager.Instance.DeleteTeamCompMappings(competitionId);
    }

    /// <summary>
    /// Removes the pair from the cache if it is loaded, and always from the database.
    /// </summary>
    public static void DeleteTeamCompMapping(int teamId, int competitionId)
    {
        if (Instance != null && Instance.mappings != null)
        {
            Instance.mappings.RemoveAll(m => m.competitionId == competitionId && m.teamId == teamId);
        }

        DatabaseManager.Instance.DeleteTeamCompMapping(teamId, competitionId);
    }

    /// <summary>
    /// Used by the add methods above to skip duplicates. It loads the cache when an instance
    /// exists.
    /// </summary>
    public static bool IsTeamInCompetition(int teamId, int competitionId)
    {
        if (Instance == null)
        {
            return DatabaseManager.Instance.IsTeamInCompetition(teamId, competitionId);
        }

        Instance.CacheMappings();

        return Instance.mappings.Find(p => p.competitionId == competitionId && p.teamId == teamId) != null;
    }

    /// <summary>
    /// True if any cached mapping for the team has the continental flag set.
    /// </summary>
    public static bool IsTeamInContinentalCompetition(int teamId)
    {
        if (Instance == null)
        {
            return DatabaseManager.Instance.IsTeamInContinentalCompetition(teamId);
        }

        Instance.CacheMappings();

        return Instance.mappings.Find(p => p.teamId == teamId && p.continentalCompetition == true) != null;
    }

    /// <summary>
    /// Updates the cached mapping by id and then always updates the database. A missing cache entry
    /// is logged, but the database update still runs.
    /// </summary>
    public static void UpdateTeamGroup(int mappingId, int group)
    {
        if (Instance != null)
        {
            Instance.CacheMappings();

            TeamCompetitionMapping existing = Instance.mappings.Find(m => m.id == mappingId);

            if (existing != null)
            {
                existing.groupId = group;
            }
            else
            {
                Debug.LogError("Failed to find mapping for group update! ID: " + mappingId + " to group: " + group);
            }
        }

        DatabaseManager.Instance.UpdateTeamGroup(mappingId, group);
    }

    public static List<CompetitionData> GetChainedCompetitions(int endCompetitionId, bool includeEndCompetition, CompetitionDefines.EQualificationType type)
    {
        return DatabaseManager.Instance.GetChainedCompetitions(endCompetitionId, includeEndCompetition, type);
    }

    /// <summary>
    /// Counts from the cache, so mappings added in memory but not yet saved are included.
    /// </summary>
    public static int CountTeamsInCompetition(int competitionId)
    {
        if (Instance == null)
        {
            return DatabaseManager.Instance.CountTeamsInCompetition(competitionId);
        }

        Instance.CacheMappings();

        return Instance.mappings.FindAll(m => m.competitionId == competitionId).Count;
    }

    /// <summary>
    /// These four always query the database, so their results can differ from the cached counts
    /// until SaveTeamCompMappings has run.
    /// </summary>
    public static int CountTeamsInCompNotInContinentalCompetition(int competitionId)
    {
        return DatabaseManager.Instance.CountTeamsInCompNotInContinentalCompetition(competitionId);    
    }

    public static int CountTeamsInCompInContinentalCompetition(int competitionId)
    {
        return DatabaseManager.Instance.CountTeamsInCompInContinentalCompetition(competitionId);
    }

    public static List<TeamCompetitionMapping> GetTeamsOfOngoingCompetitionNotInContinentalComp(int competitionId)
    {
        return DatabaseManager.Instance.GetTeamsOfOngoingCompetitionNotInContinentalComp(competitionId);
    }

    public static List<TeamCompetitionMapping> GetTeamsOfOngoingCompetitionInContinentalComp(int competitionId)
    {
        return DatabaseManager.Instance.GetTeamsOfOngoingCompetitionInContinentalComp(competitionId);
    }

    /// <summary>
    /// Does nothing when there is no instance, so the fixtures are neither queued nor saved. Null
    /// values are logged and skipped, and the rest are appended in key order.
    /// </summary>
    public static void AddFixtureForSaving(SortedList<int, Fixtures> fixtures)
    {
        if (Instance == null)
        {
            return;
        }

        if (Instance.fixturesToSave == null)
        {
            Instance.fixturesToSave = new List<Fixtures>();
        }

        foreach (KeyValuePair<int, Fixtures> pair in fixtures)
        {
            if (pair.Value == null)
            {
                Debug.LogError("Invalid fixture!");
                continue;
            }

            Instance.fixturesToSave.Add(pair.Value);
        }
    }

    /// <summary>
    /// Same as the list overload, but for a single fixture.
    /// </summary>
    public static void AddFixtureForSaving(Fixtures fixture)
    {
        if (Instance == null)
        {
            return;
        }

        if (fixture == null)
        {
            Debug.LogError("Invalid fixture!");
            return;
        }

        if (Instance.fixturesToSave == null)
        {
            Instance.fixturesToSave = new List<Fixtures>();
        }

        Instance.fixturesToSave.Add(fixture);
    }

    /// <summary>
    /// The insert flag is passed through to DatabaseManager.SaveFixtures. The queue is then
    /// dropped, so a second call writes nothing until more fixtures are queued.
    /// </summary>
    public static void SaveAllFixtures(bool insert = false)
    {
        if (Instance == null)
        {
            return;
        }

        if (Instance.fixturesToSave != null)
        {
            DatabaseManager.Instance.SaveFixtures(Instance.fixturesToSave, insert);
            Instance.fixturesToSave.Clear();
            Instance.fixturesToSave = null;
        }
    }

    /// <summary>
    /// Writes immediately without using the queue, updating the match-ups before the fixtures row.
    /// </summary>
    public static void SaveFixture(Fixtures fixtures)
    { 
        DatabaseManager.Instance.UpdateObjects(fixtures.MatchUps);
        DatabaseManager.Instance.UpdateObject(fixtures);
    }

    /// <summary>
    /// Not cached, so these read whatever the database holds, including nothing that is still only
    /// queued.
    /// </summary>
    public static List<Fixtures> LoadFixtures(int competitionId)
    {
        return DatabaseManager.Instance.LoadFixtures(competitionId);
    }

    public static List<MatchUp> LoadMatchUps(int weekNum, int competitionId)
    { 
        return DatabaseManager.Instance.LoadMatchUps(weekNum, competitionId);
    }

    public static void ClearFixtures(SortedList<int, Fixtures> fixtures)
    {
        DatabaseManager.Instance.ClearFixtures(fixtures);
    }

    /// <summary>
    /// Appends every entry of the standings. Adding the same standings twice queues its entries
    /// twice, and nothing is queued when there is no instance.
    /// </summary>
    public static void AddStandingsForSaving(Standings standings)
    {
        if (Instance == null)
        {
            return;
        }

        if (Instance.standingsToSave == null)
        {
            Instance.standingsToSave = new List<StandingsEntry>();
        }

        Instance.standingsToSave.AddRange(standings.StandingsEntries);
    }

    /// <summary>
    /// Sends every queued entry to UpdateStandingsEntries in one call, then drops the queue.
    /// </summary>
    public static void SaveAllStandings()
    {
        if (Instance == null)
        {
            return;
        }

        if (Instance.standingsToSave != null)
        {
            DatabaseManager.Instance.UpdateStandingsEntries(Instance.standingsToSave);
            Instance.standingsToSave.Clear();
            Instance.standingsToSave = null;
        }
    }
}
