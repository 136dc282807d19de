/*
 * Holds a competition's teams in one pool per group and its fixtures keyed by week; subclasses do
 * setup, loading and season end through the abstract members. CompleteRound plays the week's AI
 * matches, books league results into the pools' standings and queues the round's save. At season
 * end, DoPromotionPlaces turns table places into next-season promotions, or sends a cup's
 * last-round winners straight into their next competition. AddNextSeasonPromotions later pulls
 * those promotions into the new season's team list. Promotion mappings and earnings tables are
 * read from the database once and cached.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The base of a season's competitions (league, cup, preseason): its teams in pools, its fixtures by week,
/// where its teams go at the end (promotion mappings) and what it pays.
/// </summary>
public abstract class Competition
{
   /// <summary>
   /// Sorted by week, so Values runs in play order and its last entry is the final round that
   /// GetWinningTeam and GetResultTeams read.
   /// </summary>
   protected SortedList<int, Fixtures> m_competitionFixtures = new SortedList<int, Fixtures>();
   /// <summary>
   /// One pool per group, indexed by group number once CreateTeamPools has run.
   /// </summary>
   protected List<TeamPool> m_competitionTeamPools = new List<TeamPool>();

   private List<CompetitionPromotionMapping> m_promotionsFrom;
   private List<CompetitionPromotionMapping> m_promotionsTo;
   private DivisionCurrencyEarnings m_currencyEarnings;
   private DivisionExperienceEarnings m_experienceEarnings;
   private DivisionEnergyUsage m_energyUsage;

   protected Competition(CompetitionData competitionData)
   {
      CompetitionData = competitionData;
   }

   #region Properties
   public CompetitionData CompetitionData { get; private set; }

   public string Name { get { return CompetitionData.FormattedName; } }

   public string ShortName { get { return CompetitionData.shortName; } }

   public CompetitionDefines.ECompetitionType CompetitionType { get { return CompetitionData.competitionTypeId; } }

   public CompetitionDefines.ECompetitionLevel CompetitionLevel { get { return CompetitionData.competitionLevelId; } }

   public CompetitionDefines.ECompetitionLocale CompetitionLocale { get { return CompetitionData.competitionLocaleId; } }

   public SortedList<int, Fixtures> Fixtures { get { return m_competitionFixtures; } }

   public List<TeamPool> TeamPools { get { return m_competitionTeamPools; } }

   /// <summary>
   /// The mappings that take this competition's teams elsewhere
   /// </summary>
   public List<CompetitionPromotionMapping> PromotionsFrom
   {
      get
      {
         // Loaded on first use and kept for the object's life; mappings changed later in the
         // database are not seen.
         if (m_promotionsFrom == null)
            m_promotionsFrom = CareerDataManager.GetPromotionsFromCompetition(CompetitionData.id);
         return m_promotionsFrom;
      }
   }

   /// <summary>
   /// The mappings that bring teams into this competition
   /// </summary>
   public List<CompetitionPromotionMapping> PromotionsTo
   {
      get
      {
         if (m_promotionsTo == null)
            m_promotionsTo = CareerDataManager.GetPromotionsToCompetition(CompetitionData.id);
         return m_promotionsTo;
      }
   }

   public DivisionCurrencyEarnings CurrencyEarnings
   {
      get
      {
         if (m_currencyEarnings == null)
            m_currencyEarnings = DatabaseManager.Instance.GetDivisionCurrencyEarnings(CompetitionData.currencyEarningsId);
         return m_currencyEarnings;
      }
   }

   public DivisionExperienceEarnings ExperienceEarnings
   {
      get
      {
         if (m_experienceEarnings == null)
            m_experienceEarnings = DatabaseManager.Instance.GetDivisionExperienceEarnings(CompetitionData.experienceEarningsId);
         return m_experienceEarnings;
      }
   }

   public DivisionEnergyUsage EnergyUsage
   {
      get
      {
         if (m_energyUsage == null)
            m_energyUsage = DatabaseManager.Instance.GetDivisionEnergyUsage(CompetitionData.energyUsageId);
         return m_energyUsage;
      }
   }

   public StadiumData StadiumData
   {
      // Not cached, unlike the tables above: each read queries the database.
      get { return DatabaseManager.Instance.GetDivisionStadiumData(CompetitionData.stadiumDataId); }
   }

   /// <summary>
   /// Whether every fixture has been played
   /// </summary>
   public bool IsOver
   {
      get
      {
         // With no fixtures the loop never runs and the competition counts as over.
         foreach (Fixtures fixtures in m_competitionFixtures.Values)
         {
            if (!fixtures.roundOver)
               return false;
         }
         return true;
      }
   }

   /// <summary>
   /// At least one, so a competition with 0 groups still gets a single pool.
   /// </summary>
   protected int NumOfGroups { get { return Mathf.Max(1, CompetitionData.groups); } }

   /// <summary>
   /// Knockout rounds needed to go from all the teams to one
   /// </summary>
   protected int NumOfRounds { get { return Mathf.CeilToInt((float)System.Math.Log(Mathf.Max(2, CompetitionData.numTeams), 2)); } }
   #endregion

   #region Abstract
   public abstract void SetupCompetition();
   public abstract void PostSetup();
   public abstract void SaveCompetition();
   public abstract void SetupNewlyPopulatedCompetition(bool saveMatchupsToDB = false);
   public abstract void EndCompetition();
   public abstract void SeasonEnd();
   public abstract void SeasonCleanup();
   public abstract bool Load();
   protected abstract void GetCompetitionTeams();
   #endregion

   #region Public methods
   public int GetNoOfTeamsInRound()
   {
      // The configured team count of the whole competition, the same for every round.
      return CompetitionData.numTeams;
   }

   public string GetRoundString(int weekNum, bool longName = false)
   {
      // The round is the week's position among the fixture weeks: with weeks 3, 5 and 9, week 9 is
      // round 3; a week with no fixtures gives IndexOfKey -1 and so round 0.
      int round = m_competitionFixtures.IndexOfKey(weekNum) + 1;
      return string.Format(longName ? "{0} - Round {1}" : "{0} {1}", longName ? Name : ShortName, round);
   }

   /// <summary>
   /// The team's place (1-based) in its group's table, -1 when not in this competition
   /// </summary>
   public int GetTeamLeagueRank(int teamId)
   {
      // Each call sorts the standings again; the first pool holding the team gives its rank.
      foreach (TeamPool pool in m_competitionTeamPools)
      {
         if (pool.Standings == null)
            continue;
         List<StandingsEntry> sorted = pool.Standings.GetSortedStandings();
         int index = sorted.FindIndex(e => e.teamId == teamId);
         if (index >= 0)
            return index + 1;
      }
      return -1;
   }

   /// <summary>
   /// The top of the table of a league, the winner of the last match of a cup; -1 while unknown
   /// </summary>
   public int GetWinningTeam()
   {
      if (!IsOver || m_competitionFixtures.Count == 0)
         return -1;

      // A league's winner is read from the first pool only, so a league with several groups
      // reports group 0's leader.
      if (CompetitionType == CompetitionDefines.ECompetitionType.League && m_competitionTeamPools.Count > 0 && m_competitionTeamPools[0].Standings != null)
         return m_competitionTeamPools[0].Standings.GetSortedStandings()[0].teamId;

      List<MatchUp> last = m_competitionFixtures.Values[m_competitionFixtures.Count - 1].MatchUps;
      // For a cup the last round must hold a single match, the final; otherwise no winner is
      // known.
      return last.Count == 1 ? last[0].GetWinningTeam() : -1;
   }

   public int GetNumLeagueMatchesRemaining(int week, bool includeWeek)
   {
      int count = 0;
      foreach (Fixtures fixtures in m_competitionFixtures.Values)
      {
         // Counts fixture weeks, not matches: with weeks 1 to 10 and week 4, includeWeek true
         // gives 7 and false gives 6.
         if (fixtures.weekNum > week || (includeWeek && fixtures.weekNum == week))
            ++count;
      }
      return count;
   }

   /// <summary>
   /// A cup match has no draw: a level match goes to overtime
   /// </summary>
   public bool ShouldMatchGotoOvertime(int homeTeamId, GameStatistics homeStats, int awayTeamId, GameStatistics awayStats)
   {
      return CompetitionType == CompetitionDefines.ECompetitionType.Cup && homeStats.Goals == awayStats.Goals;
   }

   /// <summary>
   /// Plays the AI matches of the week, books the results in the tables and saves the round
   /// </summary>
   public void CompleteRound(int weekNum)
   {
      Fixtures fixtures;
      // A missing week or a round already over returns at once, so calling this twice never books
      // a result twice.
      if (!m_competitionFixtures.TryGetValue(weekNum, out fixtures) || fixtures.roundOver)
         return;

      foreach (MatchUp match in fixtures.MatchUps)
      {
         // Only AI matches get simulated scores; other matches are booked with the scores they
         // already hold.
         if (match.IsAIMatch && !match.IsBye)
            SimulateMatch(match);
         // Cups keep no table, so only non-cup results reach the standings, and byes never do.
         if (CompetitionType != CompetitionDefines.ECompetitionType.Cup && !match.IsBye)
            AddResult(match);
      }
      // Set before QueueSaveData so the saved fixture carries the finished flag.
      fixtures.roundOver = true;
      QueueSaveData(weekNum);
   }

   public virtual void QueueSaveData(int roundNum, bool onlyFixtures = false)
   {
      Fixtures fixtures;
      if (m_competitionFixtures.TryGetValue(roundNum, out fixtures))
         CareerDataManager.SaveFixture(fixtures);

      // onlyFixtures skips rewriting every pool's standings when only the round changed.
      if (!onlyFixtures)
      {
         foreach (TeamPool pool in m_competitionTeamPools)
         {
            if (pool.Standings != null)
               DatabaseManager.Instance.UpdateStandingsEntries(pool.Standings.StandingsEntries);
         }
      }
   }
   #endregion

   #region Protected methods
   protected void CreateTeamPools()
   {
      // Replaces the list outright, dropping any pools and teams held before.
      m_competitionTeamPools = new List<TeamPool>(NumOfGroups);
      for (int i = 0; i < NumOfGroups; ++i)
         m_competitionTeamPools.Add(new TeamPool(CompetitionData.id, i));
   }

   protected void CreateTeams()
   {
      // Order matters: the pools must exist before GetCompetitionTeams fills them, and standings
      // are built only from teams already added.
      CreateTeamPools();
      GetCompetitionTeams();
      foreach (TeamPool pool in m_competitionTeamPools)
         pool.GenerateStandings();
   }

   protected void PopulateTeamPool(List<TeamCompetitionMapping> mappings)
   {
      foreach (TeamCompetitionMapping mapping in mappings)
      {
         // Out-of-range group ids are pulled into range: with 2 pools, groupId 5 goes to pool 1
         // and -1 to pool 0.
         int group = Mathf.Clamp(mapping.groupId, 0, m_competitionTeamPools.Count - 1);
         m_competitionTeamPools[group].AddTeam(CareerTeamDataManager.GetTeam(mapping));
      }
   }

   /// <summary>
   /// Saves the teams' mappings, the standings and the fixtures of a newly set up competition
   /// </summary>
   protected void SaveTeams()
   {
      SaveTeamMappings();
      foreach (TeamPool pool in m_competitionTeamPools)
      {
         if (pool.Standings != null)
            pool.Standings.SaveNewStandings(CompetitionData.id, pool.GroupNum);
      }
      CareerDataManager.SaveAllFixtures(true);
   }

   protected void SaveTeamMappings()
   {
      bool continental = CompetitionLocale == CompetitionDefines.ECompetitionLocale.Continent;
      List<TeamCompetitionMapping> mappings = new List<TeamCompetitionMapping>();
      foreach (TeamPool pool in m_competitionTeamPools)
      {
         foreach (TeamData team in pool.Teams)
         {
            // Team id 0 is skipped, as is any team already mapped to this competition, so repeated
            // saves add no duplicate mappings.
            if (team.id != 0 && !CareerDataManager.IsTeamInCompetition(team.id, CompetitionData.id))
               mappings.Add(new TeamCompetitionMapping { teamId = team.id, competitionId = CompetitionData.id, groupId = pool.GroupNum, continentalCompetition = continental });
         }
      }
      if (mappings.Count > 0)
         CareerDataManager.AddTeamCompMappings(mappings);
   }

   /// <summary>
   /// Points the pools' teams at the career's own copies (the player's team, filler teams)
   /// </summary>
   protected void OverrideDataConnections(bool includeFillerTeams)
   {
      foreach (TeamPool pool in m_competitionTeamPools)
      {
         for (int i = 0; i < pool.Teams.Count; ++i)
         {
            TeamData team = pool.Teams[i];
            // The pool entries are swapped for the objects the career holds, so changes to the
            // player's team show in this competition without reloading.
            if (team.id == CareerManager.PlayerTeamId)
               pool.Teams[i] = CareerManager.PlayerData.Team;
            else if (includeFillerTeams && TeamData.IsFillerTeam(team.id))
               pool.Teams[i] = CareerTeamDataManager.GetTeam(team.id);
         }
      }
   }

   /// <summary>
   /// Moves the teams promoted into this competition for this season into the list
   /// </summary>
   protected void AddNextSeasonPromotions(ref List<TeamData> teams)
   {
      // Reads the promotions written for the current season number, which DoPromotionPlaces stored
      // as seasonNumber + 1 in the season before.
      List<NextSeasonPromotionData> promotions = CareerDataManager.GetNextSeasonPromotions(CareerManager.PlayerData.seasonNumber, CompetitionData.id);
      foreach (NextSeasonPromotionData promotion in promotions)
         teams.Add(CareerTeamDataManager.GetTeam(promotion.teamId));
      // The promotions are removed once added, so a second call does not add the same teams again.
      CareerDataManager.RemoveNextSeasonPromotions(promotions);
   }

   /// <summary>
   /// Sends the teams on by the promotion mappings: league places next season, knockout winners to their next round
   /// </summary>
   protected void DoPromotionPlaces()
   {
      int nextSeason = CareerManager.PlayerData.seasonNumber + 1;
      foreach (CompetitionPromotionMapping promotion in PromotionsFrom)
      {
         // The sign of the qualification type carries the rule: a positive value below Knockout
         // takes that many top places, and a negative one takes that many bottom places.
         int type = (int)promotion.qualificationTypeId;
         bool continental = CareerDataManager.GetCompetition(promotion.promoteToCompId).competitionLocaleId == CompetitionDefines.ECompetitionLocale.Continent;
         // Cups act only on Knockout mappings, and their teams are mapped into the target at once
         // rather than stored for next season; other mapping types do nothing for a cup.
         if (CompetitionType == CompetitionDefines.ECompetitionType.Cup)
         {
            if (type == (int)CompetitionDefines.EPromotionQualificationType.Knockout)
            {
               foreach (int teamId in GetResultTeams(true))
                  CareerDataManager.AddTeamCompMapping(teamId, promotion.promoteToCompId, continental);
            }
            continue;
         }

         foreach (TeamPool pool in m_competitionTeamPools)
         {
            if (pool.Standings == null)
               continue;
            List<StandingsEntry> sorted = pool.Standings.GetSortedStandings();
            List<StandingsEntry> places = null;
            // Example: type 3 takes places 1 to 3, or both teams of a 2-team group; type -2 in a
            // 10-team group gives GetRange(8, 2), places 9 and 10; PreviousSeason takes every team
            // that no top- or bottom-place mapping of this competition takes.
            if (type > 0 && type < (int)CompetitionDefines.EPromotionQualificationType.Knockout)
               places = sorted.GetRange(0, Mathf.Min(type, sorted.Count));
            else if (type < 0)
               places = sorted.GetRange(Mathf.Max(0, sorted.Count + type), Mathf.Min(-type, sorted.Count));
            else if (type == (int)CompetitionDefines.EPromotionQualificationType.PreviousSeason)
               places = sorted.FindAll(e => !IsPromotedElsewhere(e.teamId, sorted));

            // Any other type, Knockout included, gives no places for a league.
            if (places == null)
               continue;
            foreach (StandingsEntry entry in places)
               CareerDataManager.AddNextSeasonPromotions(entry.teamId, promotion.promoteToCompId, continental, nextSeason);
         }
      }
   }

   /// <summary>
   /// Records the player's finish in the career's results
   /// </summary>
   protected void CreateResult()
   {
      CompetitionResults.CreateResult(this);
   }

   /// <summary>
   /// The teams that went through: the winners of the last round (or its losers)
   /// </summary>
   protected List<int> GetResultTeams(bool winners)
   {
      List<int> teams = new List<int>();
      if (m_competitionFixtures.Count == 0)
         return teams;

      foreach (MatchUp match in m_competitionFixtures.Values[m_competitionFixtures.Count - 1].MatchUps)
      {
         int teamId = winners ? match.GetWinningTeam() : match.GetLosingTeam();
         // Ids of 0 or below are left out, so a match whose result call gives no positive id adds
         // nothing.
         if (teamId > 0)
            teams.Add(teamId);
      }
      return teams;
   }

   protected void ClearFixtures()
   {
      // The database rows are cleared from the fixtures before the in-memory list is emptied; the
      // other order would leave nothing to clear.
      CareerDataManager.ClearFixtures(m_competitionFixtures);
      m_competitionFixtures.Clear();
   }

   /// <summary>
   /// The teams the competition holds when full
   /// </summary>
   protected int GetNoOfQualifiers()
   {
      int count = 0;
      foreach (TeamPool pool in m_competitionTeamPools)
         count += pool.Teams.Count;
      // The larger of the teams pooled so far and numTeams: 6 pooled with numTeams 8 gives 8, and
      // 10 pooled gives 10.
      return Mathf.Max(count, CompetitionData.numTeams);
   }

   /// <summary>
   /// Queues the new fixtures for saving
   /// </summary>
   protected virtual void CreateFixtures()
   {
      CareerDataManager.AddFixtureForSaving(m_competitionFixtures);
   }
   #endregion

   #region Private methods
   private bool IsPromotedElsewhere(int teamId, List<StandingsEntry> sorted)
   {
      foreach (CompetitionPromotionMapping promotion in PromotionsFrom)
      {
         int type = (int)promotion.qualificationTypeId;
         int index = sorted.FindIndex(e => e.teamId == teamId);
         // A team counts as taken if its index falls inside a top range (indexes 0 to type - 1) or
         // a bottom range; e.g. type -2 with 10 teams takes indexes 8 and 9.
         if ((type > 0 && type < (int)CompetitionDefines.EPromotionQualificationType.Knockout && index < type) || (type < 0 && index >= sorted.Count + type))
            return true;
      }
      return false;
   }

   /// <summary>
   /// An AI match's score from the teams' league ranks; a cup match is decided on penalties when level
   /// </summary>
   private void SimulateMatch(MatchUp match)
   {
      TeamData home = match.HomeTeam;
      TeamData away = match.AwayTeam;
      // Lower rank numbers are better, so home ranked 2 against away ranked 5 gives homeEdge 3,
      // which raises home goals and lowers away goals by 3.
      int homeEdge = away.leagueRank - home.leagueRank;
      // Random.Range(0, 4) on ints gives 0 to 3; the home side also gets an extra goal 30% of the
      // time, and both scores are floored at 0.
      match.homeTeamScore = Mathf.Max(0, Random.Range(0, 4) + homeEdge + (Random.value < 0.3f ? 1 : 0));
      match.awayTeamScore = Mathf.Max(0, Random.Range(0, 4) - homeEdge);
      if (CompetitionType == CompetitionDefines.ECompetitionType.Cup && match.homeTeamScore == match.awayTeamScore)
      {
         // Home penalties are 3 to 5 and away penalties differ by exactly one, so a shootout never
         // ends level.
         match.homeTeamPenaltyScore = Random.Range(3, 6);
         match.awayTeamPenaltyScore = match.homeTeamPenaltyScore + (Random.value < 0.5f ? 1 : -1);
      }
   }

   /// <summary>
   /// Books a result in the group table: played, won/drawn/lost, goals and points (GameGlobals)
   /// </summary>
   private void AddResult(MatchUp match)
   {
      // The result is booked in every pool that holds both teams; pools missing either team are
      // passed over.
      foreach (TeamPool pool in m_competitionTeamPools)
      {
         if (pool.Standings == null)
            continue;
         StandingsEntry home = pool.Standings.StandingsEntries.Find(e => e.teamId == match.homeTeamId);
         StandingsEntry away = pool.Standings.StandingsEntries.Find(e => e.teamId == match.awayTeamId);
         if (home == null || away == null)
            continue;
         AddResult(home, match.homeTeamScore, match.awayTeamScore);
         AddResult(away, match.awayTeamScore, match.homeTeamScore);
      }
   }

   private static void AddResult(StandingsEntry entry, int goalsFor, int goalsAgainst)
   {
      entry.played++;
      entry.goalsFor += goalsFor;
      entry.goalsAgainst += goalsAgainst;
      // A win adds PointsWin, a draw adds PointsDraw and a loss adds nothing to points.
      if (goalsFor > goalsAgainst)
      {
         entry.wins++;
         entry.points += GameGlobals.PointsWin;
      }
      else if (goalsFor == goalsAgainst)
      {
         entry.draws++;
         entry.points += GameGlobals.PointsDraw;
      }
      else
      {
         entry.losses++;
      }
   }
   #endregion
}
