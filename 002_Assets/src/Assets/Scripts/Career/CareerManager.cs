using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The career: the manager's save data, the season's competitions and rounds, and the incidents (news) queued for
/// the manager. A round is one competition's fixtures of a week; the week moves on as the player's rounds are played.
/// </summary>
public static class CareerManager
{
    // ids of the incidents raised by the career itself (the random ones keep their static ids)
    private const int c_firstOwnIncidentId = 100000;
    /// <summary>
    /// The chance per starter per match. Example: 11 starters give about 0.33 injuries expected.
    /// </summary>
    private const float c_injuryChance = 0.03f;
    // the money a new career starts with
    private const int c_startMoney = 10000;

    /// <summary>
    /// Null whenever no career is loaded; InCareer and the early returns test it.
    /// </summary>
    private static CareerPlayerData s_playerData;
    private static List<Competition> s_competitions = new List<Competition>();
    /// <summary>
    /// Competitions already ended this season, so EndFinishedCompetitions ends each one once.
    /// </summary>
    private static HashSet<Competition> s_endedCompetitions = new HashSet<Competition>();
    private static List<Fixtures> s_completeFixtures = new List<Fixtures>();
    private static List<Incident> s_incidentQueue = new List<Incident>();
    /// <summary>
    /// The queued incidents that came from a round of the fixture list. They are removed from here
    /// when taken from the queue.
    /// </summary>
    private static HashSet<Incident> s_fixtureListIncidents = new HashSet<Incident>();
    private static List<Incident> s_activeIncidents = new List<Incident>();
    private static CareerDataManager s_careerDataManager;
    private static CareerTeamDataManager s_teamDataManager;
    private static IncidentFlagTracker s_incidentFlags;
    /// <summary>
    /// Counts the calls to GenerateInfoIncidents since the last random incident. It is reset when
    /// one is queued or when the career is left.
    /// </summary>
    private static int s_roundsSinceIncident;

    /// <summary>
    /// Raised when the rounds have moved on.
    /// </summary>
    public static event Action EventFixturesUpdated;

    #region Properties
    public static bool InCareer { get { return s_playerData != null; } }

    public static CareerPlayerData PlayerData { get { return s_playerData; } }

    public static int PlayerTeamId { get { return s_playerData != null ? s_playerData.TeamId : -1; } }

    public static string PlayerTeamName { get { return s_playerData != null ? s_playerData.Team.name : string.Empty; } }

    public static bool IsUnderAIControl { get; set; }

    public static IncidentFlagTracker IncidentFlags { get { return s_incidentFlags; } }

    /// <summary>
    /// With no career loaded, both flags read as open.
    /// </summary>
    public static bool ManagerViewOpen { get { return s_incidentFlags == null || s_incidentFlags.ManagerViewOpen; } }

    public static bool PlayerShopOpen { get { return s_incidentFlags == null || s_incidentFlags.PlayerShopOpen; } }

    /// <summary>
    /// The current week (negative in the preseason).
    /// </summary>
    public static int CurrentRoundNum { get { return s_playerData != null ? s_playerData.currentWeek : 0; } }

    /// <summary>
    /// The player's rounds played this season, in order.
    /// </summary>
    public static List<Fixtures> CompleteFixtures { get { return s_completeFixtures; } }

    public static Competition ActiveCompetition { get { return GetCurrentCompetition(); } }

    /// <summary>
    /// The national league the player's team plays in.
    /// </summary>
    public static LeagueCompetition PlayerLeague
    {
        get
        {
            foreach (Competition competition in s_competitions)
            {
                LeagueCompetition league = competition as LeagueCompetition;
                // The first national league in s_competitions order that holds the player's team.
                if (league != null && league.CompetitionLocale == CompetitionDefines.ECompetitionLocale.Nation && HasTeam(league, PlayerTeamId))
                    return league;
            }
            return null;
        }
    }

    public static bool HasIncidentQueued { get { return s_incidentQueue.Count > 0; } }

    /// <summary>
    /// Whether an incident tied to a round of the fixture list waits.
    /// </summary>
    public static bool HasFixtureListIncidentQueued
    {
        get { return s_incidentQueue.Exists(i => s_fixtureListIncidents.Contains(i)); }
    }
    #endregion

    #region Career
    /// <summary>
    /// Starts a career: the player's team takes the place of a team of the start league (the country's lowest
    /// unless given), the first season's competitions are set up and everything is saved in the save database.
    /// </summary>
    public static void NewCareer(string playerName, string teamName, string avatarName, bool isFemale, CountryData country,
                                 UINewCareerSettings.ColorChoices colorChoices, int startCompetitionId = -1)
    {
        // Saves and drops any career in memory before the new one replaces it.
        LeaveCareer();

        // A startCompetitionId of 0 or less means the country's lowest league.
        CompetitionData startLeague = startCompetitionId > 0 ? CareerDataManager.GetCompetition(startCompetitionId) : CareerDataManager.GetLowestCompetition(country.id);
        PlayerTeam team = DatabaseManager.Instance.GetInitialPlayerTeamData(country.id, startLeague.leagueRank);
        team.name = teamName;
        // An empty colour choice keeps the team's own kit.
        if (!string.IsNullOrEmpty(colorChoices.homeShirtColor))
            team.homeKitShirt = colorChoices.homeShirtColor;
        if (!string.IsNullOrEmpty(colorChoices.awayShirtColor))
            team.awayKitShirt = colorChoices.awayShirtColor;
        team.Players = DatabaseManager.Instance.GetInitialUserPlayers();
        // The start squad is moved onto the player's team.
        foreach (PlayerData player in team.Players)
            player.teamId = team.id;

        // The player data and manager data both get id 1; a save database holds one career.
        s_playerData = new CareerPlayerData
        {
            id = 1,
            name = playerName,
            teamName = teamName,
            teamId = team.id,
            countryId = country.id,
            seasonNumber = 1,
            Team = team,
            ManagerData = new ManagerData { id = 1, money = c_startMoney, level = 1, avatarName = avatarName, isFemale = isFemale }
        };

        DatabaseManager.Instance.CreateInitialCareerData(s_playerData);
        s_playerData.SummaryData = new SummaryData(s_playerData);
        DatabaseManager.Instance.InsertObject(s_playerData.SummaryData);

        // This also creates the incident flags, which SetPlayerMatchResult and
        // GenerateInfoIncidents use without a null check.
        PrepareCaches();
        LoadDynamicInfo(team.Players);
        team.SaveFormationSetup(team.defaultFormation);   // no one placed yet: the squad lines up by default
        // Needs s_playerData to be set. It throws if the player's team ends up in no national
        // league, because PlayerLeague is then null.
        SetupSeason(true);
        s_playerData.Save();

        // The queue is taken from the front, so league start news comes before preseason news.
        AddInfoIncident(IncidentData.EIncidentType.LeagueStartInfo, PlayerLeague.CompetitionData.id);
        AddInfoIncident(IncidentData.EIncidentType.PreseasonInfo, PlayerLeague.CompetitionData.id);
    }

    /// <summary>
    /// Loads the career of a save slot: its save database, the player's data and team, the ongoing competitions
    /// and the incidents still running.
    /// </summary>
    public static bool LoadCareer(GameSaveInfo saveInfo)
    {
        // The career in memory is saved before SelectGameSaveDB switches the database.
        LeaveCareer();
        DatabaseManager.Instance.SelectGameSaveDB(saveInfo);

        CareerPlayerData data = DatabaseManager.Instance.LoadPlayerData();
        // On false, the new save database is selected but no career is loaded.
        if (data == null)
            return false;

        data.Team = DatabaseManager.Instance.LoadPlayerTeam();
        data.Team.Players = DatabaseManager.Instance.LoadPlayerPlayers();
        data.LoadRelatedData();
        // s_playerData is set only once the team and players are loaded.
        s_playerData = data;
        PrepareCaches();
        LoadDynamicInfo(data.Team.Players);

        // Only competitions marked ongoing are rebuilt. A competition whose Load fails is dropped.
        HashSet<int> ongoing = CareerDataManager.GetOngoingCompetitions();
        foreach (CompetitionData competitionData in CareerDataManager.GetAllCompetitions(false, data.countryId))
        {
            if (!ongoing.Contains(competitionData.id))
                continue;
            Competition competition = CreateCompetition(competitionData);
            if (competition.Load())
            {
                competition.PostSetup();
                s_competitions.Add(competition);
                // A competition already over when saved is marked ended, so
                // EndFinishedCompetitions does not end it again.
                if (competition.Fixtures.Count > 0 && competition.IsOver)
                    s_endedCompetitions.Add(competition);
            }
        }
        // Uses the same order as SetupSeason, which GetFirstUnplayedFixtures relies on to break
        // ties between equal weeks.
        SortCompetitions();

        foreach (IncidentData incidentData in DatabaseManager.Instance.GetActiveIncidents())
            s_activeIncidents.Add(Incident.CreateIncident(incidentData, incidentData.relevateCompetitionId));
        foreach (Competition competition in s_competitions)
        {
            foreach (Fixtures fixtures in competition.Fixtures.Values)
            {
                // Competitions add their rounds in competition order, so the list is sorted by
                // week afterwards.
                if (fixtures.roundOver && fixtures.PlayerMatch != null)
                    s_completeFixtures.Add(fixtures);
            }
        }
        s_completeFixtures.Sort((f1, f2) => f1.weekNum.CompareTo(f2.weekNum));
        // The incident queue is not reloaded; only the current round's incident is queued again.
        QueueFixtureIncident();
        return true;
    }

    /// <summary>
    /// Leaves the career: its save slot keeps the save database; the career is dropped from memory.
    /// </summary>
    public static void LeaveCareer()
    {
        // Nothing is written when there is no career or no DatabaseManager.
        if (s_playerData != null && DatabaseManager.HasInstance)
        {
            s_playerData.Save();
            GameSaveInfo saveInfo = DatabaseManager.Instance.GetLastLoadedGameSave();
            // Without a last loaded save, the save database is not copied to a slot.
            if (saveInfo != null)
                DatabaseManager.Instance.SaveGameSaveDB(saveInfo);
        }

        if (s_careerDataManager != null)
            s_careerDataManager.FreeMemory();
        if (s_teamDataManager != null)
            s_teamDataManager.FreeMemory();
        s_careerDataManager = null;
        s_teamDataManager = null;
        // Everything below is cleared, so a later career starts empty.
        TeamFormationData.ClearCache();   // the line-ups of this save's database

        s_playerData = null;
        s_competitions.Clear();
        s_endedCompetitions.Clear();
        s_completeFixtures.Clear();
        s_incidentQueue.Clear();
        s_fixtureListIncidents.Clear();
        s_activeIncidents.Clear();
        s_incidentFlags = null;
        s_roundsSinceIncident = 0;
        // A next career starts under the player's control.
        IsUnderAIControl = false;
    }

    /// <summary>
    /// The player's match team gets its players' saved state (energy, injuries, cards) and its saved line-up, an
    /// injured or banned starter replaced.
    /// </summary>
    public static void InitializePlayerTeam(Team team)
    {
        // Only the player's team gets this. Other teams and nulls are left as they are.
        if (team == null || team.Info == null || team.Info.id != PlayerTeamId)
            return;
        LoadDynamicInfo(team.Info.Players);
        FormationDataHandler.UpdateTeamPlayers(team, team.Info.defaultFormation);
    }
    #endregion

    #region Competitions
    public static Competition GetCompetition(int competitionId)
    {
        return s_competitions.Find(c => c.CompetitionData.id == competitionId);
    }

    /// <summary>
    /// This season's competitions of the country (and those of all countries).
    /// </summary>
    public static List<Competition> GetCompetitions(int countryId)
    {
        return s_competitions.FindAll(c => c.CompetitionData.countryId == countryId || c.CompetitionData.countryId == 0);
    }

    public static Competition GetCurrentCompetition()
    {
        Fixtures round = GetCurrentRound();
        return round != null ? GetCompetition(round.competitionId) : null;
    }

    /// <summary>
    /// The player's next round to play.
    /// </summary>
    public static Fixtures GetCurrentRound()
    {
        return GetFirstUnplayedFixtures(true);
    }

    /// <summary>
    /// The first round not played yet, by week and then by competition (leagues first); only the player's if asked.
    /// </summary>
    public static Fixtures GetFirstUnplayedFixtures(bool playerFixturesOnly)
    {
        Fixtures first = null;
        foreach (Competition competition in s_competitions)
        {
            foreach (Fixtures fixtures in competition.Fixtures.Values)
            {
                // Only each competition's first unfinished round counts, because of the break. The
                // earlier week wins. On equal weeks the strict < keeps the competition that comes
                // earlier in s_competitions.
                if (fixtures.roundOver || (playerFixturesOnly && fixtures.PlayerMatch == null))
                    continue;
                if (first == null || fixtures.weekNum < first.weekNum)
                    first = fixtures;
                break;
            }
        }
        return first;
    }

    public static Fixtures GetLastPlayedRound()
    {
        // The list is sorted by week, so its last entry is the latest round.
        return s_completeFixtures.Count > 0 ? s_completeFixtures[s_completeFixtures.Count - 1] : null;
    }

    public static MatchUp GetPlayerMatch()
    {
        Fixtures round = GetCurrentRound();
        return round != null ? round.PlayerMatch : null;
    }

    /// <summary>
    /// Puts the preseason before the season's first week: a few friendlies against teams of the player's division.
    /// </summary>
    public static void InsertPreseason()
    {
        // There is only ever one preseason. It is inserted first, where SortCompetitions would
        // also put it.
        if (s_competitions.Exists(c => c is PreseasonCompetition))
            return;

        PreseasonCompetition preseason = new PreseasonCompetition(CareerDataManager.GetPreseasonCompetition());
        preseason.SetupCompetition();
        preseason.PostSetup();
        s_competitions.Insert(0, preseason);
        CareerDataManager.SaveTeamCompMappings();
        // The current week moves into the preseason.
        UpdateCurrentWeek();
    }
    #endregion

    #region Rounds
    /// <summary>
    /// The player's match of the round decided without playing: 1 win, 2 draw, 3 loss, as GameOutcomeCreator scores it.
    /// </summary>
    public static void SkipMatch(bool simulate, int outcome)
    {
        MatchUp match = GetPlayerMatch();
        // When the player has no match left, nothing is changed.
        if (match == null)
            return;

        GameStatistics homeStats, awayStats;
        // Whether the player is at home tells GameOutcomeCreator which side's stats reflect the
        // outcome.
        GameOutcomeCreator.Get(match.MatchUpType == MatchUp.EMatchUpType.HomeTeamPC, outcome, out homeStats, out awayStats);
        SetPlayerMatchResult(match, homeStats, awayStats);
    }

    /// <summary>
    /// The player's match has been played: its score goes into the round.
    /// </summary>
    public static void PlayerMatchOver(GameStatistics playerStats, GameStatistics opponentStats)
    {
        MatchUp match = GetPlayerMatch();
        if (match == null)
            return;

        bool playerHome = match.MatchUpType == MatchUp.EMatchUpType.HomeTeamPC;
        // The stats are passed home side first.
        SetPlayerMatchResult(match, playerHome ? playerStats : opponentStats, playerHome ? opponentStats : playerStats);
    }

    /// <summary>
    /// Rolls for injuries among the player's starters after a match, unless the team is protected.
    /// </summary>
    public static void RollForInjuries(bool simulated)
    {
        if (s_playerData == null)
            return;

        // A protected team uses up one round of protection instead of rolling, even under AI
        // control.
        if (s_playerData.injuryProtectionCount > 0)
        {
            s_playerData.injuryProtectionCount--;
            return;
        }
        if (IsUnderAIControl)
            return;

        foreach (PlayerData player in s_playerData.Team.Players)
        {
            // Benched players, players already injured and players without dynamic info are
            // skipped.
            if (player.DynamicInfo == null || player.DynamicInfo.PitchIndex == EPitchIndex.Benched || player.DynamicInfo.IsInjured)
                continue;
            // The int Random.Range excludes its top, so the injury lasts 1 to 3.
            if (UnityEngine.Random.value < c_injuryChance)
                player.DynamicInfo.SetInjured(UnityEngine.Random.Range(1, 4));
        }
    }

    /// <summary>
    /// Completes the player's round and the AI rounds up to his next one, ends the competitions that are over,
    /// and starts the next season after the last round.
    /// </summary>
    public static void NextRound()
    {
        Fixtures round = GetCurrentRound();
        // Nothing happens once the season has no player round left.
        if (round == null)
            return;

        Competition competition = GetCompetition(round.competitionId);
        // The player's round is completed and recorded first. GetCurrentRound then finds his next
        // round, which bounds the AI rounds.
        competition.CompleteRound(round.weekNum);
        s_completeFixtures.Add(round);
        AfterPlayerRound(competition, round);

        Fixtures next = GetCurrentRound();
        // With no player round left, every remaining AI round is completed.
        CompleteAIRounds(next != null ? next.weekNum : int.MaxValue);
        EndFinishedCompetitions();

        // The loop runs over a copy, so finished incidents can be removed inside it.
        foreach (Incident incident in s_activeIncidents.ToArray())
        {
            incident.UpdateActiveIncident(round, true);
            if (incident.IncidentDuration <= 0)
                s_activeIncidents.Remove(incident);
        }
        if (s_incidentFlags != null)
            s_incidentFlags.NextRoundReset();

        // This runs before StartNextSeason, while this season's competitions are still present for
        // the relegation story.
        AddWeekSummary(round.weekNum);

        // The week below is then taken from the new season.
        if (GetCurrentRound() == null)
            StartNextSeason();

        UpdateCurrentWeek();
        QueueFixtureIncident();
        CareerDataManager.SaveTeamCompMappings();
        // Saving comes after every change. UpdateGameSave copies the database to the slot last.
        s_playerData.Save();
        s_playerData.SaveManagerData();
        s_playerData.Team.SavePlayerTeam();
        UpdateGameSave();

        // Listeners are told only after the save.
        if (EventFixturesUpdated != null)
            EventFixturesUpdated();
    }
    #endregion

    #region Incidents
    /// <summary>
    /// Queues an incident raised by the career, saved under an id of its own.
    /// </summary>
    public static void AddInfoIncident(Incident incident)
    {
        if (incident == null)
            return;
        // An id of 0 gets a fresh id, above those of the random incidents.
        if (incident.IncidentData.id == 0)
            incident.IncidentData.id = NextIncidentId();
        s_incidentQueue.Add(incident);
    }

    /// <summary>
    /// Queues an information incident of the type (its text from the static data when it has one).
    /// </summary>
    public static void AddInfoIncident(IncidentData.EIncidentType type, int competitionId)
    {
        List<IncidentData> texts = DatabaseManager.Instance.GetIncidentType(type);
        // One of the type's texts is taken at random. With no text, a blank incident of the type
        // is used. Setting the id to 0 makes it get an id of its own.
        IncidentData data = texts.Count > 0 ? texts[UnityEngine.Random.Range(0, texts.Count)] : new IncidentData { incidentType = type };
        data.id = 0;
        data.relevateCompetitionId = competitionId;
        AddInfoIncident(Incident.CreateIncident(data, competitionId, false));
    }

    /// <summary>
    /// An answered incident that runs for some rounds.
    /// </summary>
    public static void AddActiveIncident(Incident incident)
    {
        // An incident is never added twice.
        if (!s_activeIncidents.Contains(incident))
            s_activeIncidents.Add(incident);
    }

    public static Incident GetNextIncident()
    {
        if (s_incidentQueue.Count == 0)
            return null;
        // First in, first out.
        Incident incident = s_incidentQueue[0];
        s_incidentQueue.RemoveAt(0);
        s_fixtureListIncidents.Remove(incident);
        return incident;
    }

    /// <summary>
    /// The next queued incident of the type (the custom cycles of the career menu's popups).
    /// </summary>
    public static Incident GetNextIncident(IncidentData.EIncidentType type)
    {
        Incident incident = s_incidentQueue.Find(i => i.IncidentData.incidentType == type);
        if (incident != null)
        {
            s_incidentQueue.Remove(incident);
            s_fixtureListIncidents.Remove(incident);
        }
        return incident;
    }

    public static bool HasIncidentOfType(IncidentData.EIncidentType type)
    {
        return s_incidentQueue.Exists(i => i.IncidentData.incidentType == type);
    }

    public static bool IsIncidentQueued(IncidentData.EIncidentType type, int competitionId)
    {
        return s_incidentQueue.Exists(i => i.IncidentData.incidentType == type && i.RelevantCompetitionId == competitionId);
    }

    /// <summary>
    /// Raises the news of the moment before the player's round: low money, a losing streak, and now and then
    /// a random incident for the division (game settings: chance, cooldown, most at once).
    /// </summary>
    public static void GenerateInfoIncidents()
    {
        if (s_playerData == null)
            return;

        GameSettings.Settings settings = GameSettings.Current;
        int competitionId = ActiveCompetition != null ? ActiveCompetition.CompetitionData.id : -1;

        // Low money and losing streak news are queued only while none of their type waits.
        if (s_incidentFlags.TestLowMoney(s_playerData.ManagerData.money) && !HasIncidentOfType(IncidentData.EIncidentType.LowMoneyInfo))
            AddInfoIncident(IncidentData.EIncidentType.LowMoneyInfo, competitionId);
        if (s_incidentFlags.LosingStreak >= settings.badLosingStreak && !HasIncidentOfType(IncidentData.EIncidentType.LosingStreakInfo))
            AddInfoIncident(IncidentData.EIncidentType.LosingStreakInfo, competitionId);

        // The counter rises before the check. With a cooldown of 2, the third call is the first
        // that may roll. incidentChance is a percent: Range(0, 100) gives 0 to 99, so 30 passes 30
        // times in 100.
        s_roundsSinceIncident++;
        if (s_roundsSinceIncident <= settings.incidentCooldown || s_incidentQueue.Count >= settings.maxIncidents || UnityEngine.Random.Range(0, 100) >= settings.incidentChance)
            return;

        int leagueRank = PlayerLeague != null ? PlayerLeague.CompetitionData.leagueRank : 0;
        // Incidents already used or queued are left out.
        List<IncidentData> candidates = DatabaseManager.Instance.GetRandomIncidentList(leagueRank, UsedIncidentIds());
        if (candidates.Count == 0)
            return;

        IncidentData data = candidates[UnityEngine.Random.Range(0, candidates.Count)];
        Incident incident = Incident.CreateIncident(data, competitionId, false);
        if (incident != null)
        {
            s_incidentQueue.Add(incident);
            // The counter is reset only when an incident is queued.
            s_roundsSinceIncident = 0;
        }
    }
    #endregion

    #region Private methods
    private static void LoadDynamicInfo(List<PlayerData> players)
    {
        foreach (PlayerData player in players)
        {
            // Dynamic info that is already loaded is kept.
            if (player.DynamicInfo == null)
                player.LoadOrCreateDynamicInfo(true);
        }
    }

    private static void PrepareCaches()
    {
        s_careerDataManager = new CareerDataManager();
        s_careerDataManager.Prepare();
        s_teamDataManager = new CareerTeamDataManager();
        s_teamDataManager.Prepare();
        s_incidentFlags = new IncidentFlagTracker();
    }

    private static Competition CreateCompetition(CompetitionData data)
    {
        // Cups and playoffs both use CupCompetition. Every other type becomes a league.
        switch (data.competitionTypeId)
        {
            case CompetitionDefines.ECompetitionType.Cup:
            case CompetitionDefines.ECompetitionType.Playoff:
                return new CupCompetition(data);
            case CompetitionDefines.ECompetitionType.Preseason:
                return new PreseasonCompetition(data);
            default:
                return new LeagueCompetition(data);
        }
    }

    private static void SortCompetitions()
    {
        s_competitions.Sort((c1, c2) =>
        {
            // The order is preseason first, then type value, then id, so no two competitions tie.
            int result = (c1 is PreseasonCompetition ? 0 : 1).CompareTo(c2 is PreseasonCompetition ? 0 : 1);
            if (result == 0)
                result = ((int)c1.CompetitionType).CompareTo((int)c2.CompetitionType);
            return result != 0 ? result : c1.CompetitionData.id.CompareTo(c2.CompetitionData.id);
        });
    }

    /// <summary>
    /// Sets up the season's competitions of the player's country: leagues first, then the cups they feed (a cup's
    /// later rounds, listed first, wait for the winners of the rounds before).
    /// </summary>
    private static void SetupSeason(bool isFirstSeason)
    {
        s_competitions.Clear();
        s_endedCompetitions.Clear();
        s_completeFixtures.Clear();

        foreach (CompetitionData data in CareerDataManager.GetAllCompetitions(isFirstSeason, s_playerData.countryId))
        {
            // The preseason is left out here; InsertPreseason adds it.
            if (data.competitionTypeId != CompetitionDefines.ECompetitionType.Preseason)
                s_competitions.Add(CreateCompetition(data));
        }
        SortCompetitions();

        // Two passes: every SetupCompetition runs before the first PostSetup.
        foreach (Competition competition in s_competitions)
            competition.SetupCompetition();
        foreach (Competition competition in s_competitions)
            competition.PostSetup();

        CareerDataManager.SaveTeamCompMappings();
        // Throws if the player's team is in no national league.
        s_playerData.currentCompetitionId = PlayerLeague.CompetitionData.id;
        UpdateCurrentWeek();
    }

    /// <summary>
    /// The season is over: the player's league end and promotion news, ageing, then the competitions are cleaned
    /// and set up again with the teams the promotion mappings moved.
    /// </summary>
    private static void StartNextSeason()
    {
        // Captured before the competitions are rebuilt, because the rank comparison below needs
        // the league he played in.
        LeagueCompetition league = PlayerLeague;
        int nextSeason = s_playerData.seasonNumber + 1;

        foreach (Competition competition in s_competitions)
            competition.SeasonEnd();

        AddInfoIncident(IncidentData.EIncidentType.LeagueEndInfo, league.CompetitionData.id);

        // The moves are read before SeasonCleanup and the mappings are deleted.
        Dictionary<int, List<NextSeasonPromotionData>> moves = new Dictionary<int, List<NextSeasonPromotionData>>();
        foreach (Competition competition in s_competitions)
        {
            if (competition is LeagueCompetition)
                moves[competition.CompetitionData.id] = CareerDataManager.GetNextSeasonPromotions(nextSeason, competition.CompetitionData.id);
        }
        foreach (KeyValuePair<int, List<NextSeasonPromotionData>> move in moves)
        {
            // Only moves of the player's team into another league raise news.
            if (!move.Value.Exists(p => p.teamId == PlayerTeamId) || move.Key == league.CompetitionData.id)
                continue;
            CompetitionData to = CareerDataManager.GetCompetition(move.Key);
            // A lower rank number is the higher league, so moving from rank 2 to rank 1 is a
            // promotion.
            AddInfoIncident(to.leagueRank < league.CompetitionData.leagueRank ? IncidentData.EIncidentType.LeaguePromotionInfo : IncidentData.EIncidentType.LeagueRelegationInfo, move.Key);
        }

        s_playerData.Team.ApplyAgeing();

        foreach (Competition competition in s_competitions)
        {
            competition.SeasonCleanup();
            // The old mappings are deleted before the new season's mappings are added below.
            CareerDataManager.DeleteTeamCompMappings(competition.CompetitionData.id);
        }
        foreach (KeyValuePair<int, List<NextSeasonPromotionData>> move in moves)
        {
            foreach (NextSeasonPromotionData promotion in move.Value)
                CareerDataManager.AddTeamCompMapping(promotion.teamId, move.Key, promotion.continentalCompetition);
            // Promotions that have been applied are removed so they are not applied again.
            CareerDataManager.RemoveNextSeasonPromotions(move.Value);
        }

        s_playerData.seasonNumber = nextSeason;
        // Each season gets a summary row of its own.
        s_playerData.SummaryData = new SummaryData(s_playerData);
        DatabaseManager.Instance.InsertObject(s_playerData.SummaryData);
        SetupSeason(false);

        AddInfoIncident(IncidentData.EIncidentType.LeagueStartInfo, PlayerLeague.CompetitionData.id);
        AddInfoIncident(IncidentData.EIncidentType.PreseasonInfo, PlayerLeague.CompetitionData.id);
    }

    private static bool HasTeam(Competition competition, int teamId)
    {
        foreach (TeamPool pool in competition.TeamPools)
        {
            if (pool.Teams.Exists(t => t.id == teamId))
                return true;
        }
        return false;
    }

    private static void SetPlayerMatchResult(MatchUp match, GameStatistics homeStats, GameStatistics awayStats)
    {
        match.SetResult(true, homeStats.Goals, homeStats.PenaltyGoals);
        match.SetResult(false, awayStats.Goals, awayStats.PenaltyGoals);

        int winner = match.GetWinningTeam();
        // A draw (-1) also ends a losing streak.
        if (winner == PlayerTeamId || winner == -1)
            s_incidentFlags.ResetLosingStreak();
        else
            s_incidentFlags.IncreaseLosingStreak();
    }

    /// <summary>
    /// Cup news for the player once his cup round is played.
    /// </summary>
    private static void AfterPlayerRound(Competition competition, Fixtures round)
    {
        if (competition.CompetitionType != CompetitionDefines.ECompetitionType.Cup || round.PlayerMatch == null)
            return;
        // Any cup result the player did not win queues the knocked-out news.
        if (round.PlayerMatch.GetWinningTeam() != PlayerTeamId)
            AddInfoIncident(IncidentData.EIncidentType.CupKnockedOutInfo, competition.CompetitionData.id);
    }

    /// <summary>
    /// Plays the rounds without the player before the given week.
    /// </summary>
    private static void CompleteAIRounds(int beforeWeek)
    {
        foreach (Competition competition in s_competitions)
        {
            foreach (Fixtures fixtures in competition.Fixtures.Values)
            {
                // Rounds with the player's match are left for NextRound.
                if (!fixtures.roundOver && fixtures.weekNum < beforeWeek && fixtures.PlayerMatch == null)
                    competition.CompleteRound(fixtures.weekNum);
            }
        }
    }

    /// <summary>
    /// Ends the competitions whose rounds are all played; knockout winners fill the rounds they go on to.
    /// </summary>
    private static void EndFinishedCompetitions()
    {
        foreach (Competition competition in s_competitions.ToArray())
        {
            // A competition with no fixtures never ends here.
            if (s_endedCompetitions.Contains(competition) || competition.Fixtures.Count == 0 || !competition.IsOver)
                continue;

            s_endedCompetitions.Add(competition);
            competition.EndCompetition();
            if (competition.CompetitionType != CompetitionDefines.ECompetitionType.Cup)
                continue;

            foreach (CompetitionPromotionMapping promotion in competition.PromotionsFrom)
            {
                Competition nextRound = GetCompetition(promotion.promoteToCompId);
                // A cup that promotes into itself is not set up again.
                if (nextRound != null && nextRound != competition)
                    nextRound.SetupNewlyPopulatedCompetition(true);
            }
        }
    }

    private static void UpdateCurrentWeek()
    {
        Fixtures round = GetCurrentRound();
        // With no round left, the week and competition stay as they were.
        if (round == null)
            return;
        s_playerData.currentWeek = round.weekNum;
        s_playerData.currentCompetitionId = round.competitionId;
    }

    /// <summary>
    /// The incident tied to the current round (TriggerIncident) comes up when its round does.
    /// </summary>
    private static void QueueFixtureIncident()
    {
        Fixtures round = GetCurrentRound();
        if (round == null || !round.HasIncident || round.IsIncidentPlayedOut)
            return;
        // Matched by id, so the round's incident is never queued twice.
        if (s_incidentQueue.Exists(i => i.IncidentData.id == round.incidentId))
            return;

        Incident incident = Incident.CreateIncident(round.incidentId, round.competitionId);
        if (incident == null)
            return;
        s_incidentQueue.Add(incident);
        s_fixtureListIncidents.Add(incident);
    }

    /// <summary>
    /// The headline of the week just played, as news.
    /// </summary>
    private static void AddWeekSummary(int week)
    {
        string header = string.Empty;
        string body = string.Empty;
        int competitionId = -1;
        if (WeekSummary.Generate(week, ref header, ref body, ref competitionId))
            AddInfoIncident(Incident.CreateIncident(IncidentData.EIncidentType.WeekSummary, IncidentData.EVisualStyle.Newspaper, header, body, competitionId));
    }

    private static void UpdateGameSave()
    {
        GameSaveInfo saveInfo = DatabaseManager.Instance.GetLastLoadedGameSave();
        if (saveInfo == null)
            return;
        saveInfo.year = s_playerData.seasonNumber;
        // The save list shows rounds played as the week and the season number as the year.
        saveInfo.week = s_completeFixtures.Count;
        saveInfo.competitionName = PlayerLeague.ShortName;
        DatabaseManager.Instance.UpdateGameSave(saveInfo);
        DatabaseManager.Instance.SaveGameSaveDB(saveInfo);
    }

    private static int NextIncidentId()
    {
        // Own ids start at 100000 and go above every queued and saved id. Example: a queued max of
        // 100004 and a saved max of 100010 give 100011.
        int id = c_firstOwnIncidentId;
        foreach (Incident incident in s_incidentQueue)
            id = Mathf.Max(id, incident.IncidentData.id + 1);
        SimpleSQL.SimpleDataTable table = DatabaseManager.Instance.m_dynamicDatabase.QueryGeneric("SELECT MAX(id) FROM IncidentData");
        // MAX gives NULL on an empty table, which is skipped.
        if (table.rows.Count > 0 && table.rows[0].fields[0] != null && !(table.rows[0].fields[0] is DBNull))
            id = Mathf.Max(id, Convert.ToInt32(table.rows[0].fields[0]) + 1);
        return id;
    }

    private static string[] UsedIncidentIds()
    {
        List<string> ids = new List<string>();
        // Saved ids below the own range belong to random incidents already used. The queued ids
        // are added too.
        SimpleSQL.SimpleDataTable table = DatabaseManager.Instance.m_dynamicDatabase.QueryGeneric("SELECT id FROM IncidentData WHERE id < " + c_firstOwnIncidentId);
        foreach (SimpleSQL.SimpleDataRow row in table.rows)
            ids.Add(Convert.ToString(row.fields[0]));
        foreach (Incident incident in s_incidentQueue)
            ids.Add(incident.IncidentData.id.ToString());
        return ids.ToArray();
    }
    #endregion
}
