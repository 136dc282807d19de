using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles a single league type competition
/// </summary>
public partial class LeagueCompetition : Competition
{
   // cached value for whether this competition is the highest tier
   private bool? m_isTopDivision;

   /// <summary>
   /// Creates a single league competition
   /// </summary>
   public LeagueCompetition(CompetitionData competitionData) : base(competitionData) { }

   /// <summary>
   /// Checks if this is bottom division
   /// </summary>
   public bool IsBottomDivision
   {
      // Reads PromotionsTo.Count directly, so PromotionsTo must be set before this property is
      // read.
      get { return PromotionsTo.Count == 0; }
   }

   /// <summary>
   /// Checks if this competition is the highest division
   /// </summary>
   public bool IsTopDivision
   {
      get
      {
         // Computed on first read and cached for the life of this instance. The check loads one
         // competition per Promotion mapping, and later changes to PromotionsFrom are not picked
         // up.
         if (!m_isTopDivision.HasValue)
            m_isTopDivision = IsTopDivisionCheck();
         return m_isTopDivision.Value;
      }
   }

   /// <summary>
   /// Sets up the competition
   /// </summary>
   public override void SetupCompetition()
   {
      // Only club leagues build their pools and fixtures here. International leagues skip both,
      // but teams are saved in either case.
      switch (CompetitionLevel)
      {
         case CompetitionDefines.ECompetitionLevel.Club:
            CreateTeams();
            CreateFixtures();
            break;
         case CompetitionDefines.ECompetitionLevel.International:
            break;
      }
      SaveTeams();
   }

   /// <summary>
   /// Called after initial setup is complete
   /// </summary>
   public override void PostSetup() {}

   /// <summary>
   /// Call to save all modified data when the game is saved.
   /// </summary>
   public override void SaveCompetition()
   {
      foreach (TeamPool pool in m_competitionTeamPools)
      {
         // Standings are stored per competition id and group number, so each group keeps its own
         // table.
         pool.Standings.SaveNewStandings(CompetitionData.id, pool.GroupNum);
      }
   }

   /// <summary>
   /// Setup a competition (AI vs AI only) that hasn't been setup before from scratch in the middle of a season
   /// </summary>
   public override void SetupNewlyPopulatedCompetition(bool saveMatchupsToDB = false)
   {
      CreateTeamPools();
      List<TeamCompetitionMapping> mappings = CareerDataManager.GetTeamsOfOngoingCompetition(CompetitionData.id);

      // add teams to the pool and team mappings
      bool isPlayerComp = false;
      // isPlayerComp turns true once any mapping holds the player's team. It gates the start
      // notification, which is only queued up to the start week and only if not already queued.
      for (int i = 0; i < mappings.Count; ++i)
      {
         // assign to group + update mapping
         TeamCompetitionMapping mapping = mappings[i];
         // Teams are dealt round-robin across groups, e.g. 10 teams over 4 groups gives sizes 3,
         // 3, 2, 2, so group 0 always holds the most. The new group is also written back to the
         // mapping row.
         mapping.groupId = i % NumOfGroups;
         m_competitionTeamPools[mapping.groupId].AddTeam(CareerTeamDataManager.GetTeam(mapping.teamId));
         CareerDataManager.UpdateTeamGroup(mapping.id, mapping.groupId);

         // check for the player's mapping (the player may have changed teams in the same week)
         if (!isPlayerComp)
            isPlayerComp = mapping.teamId == CareerManager.PlayerTeamId;
      }
      // check for competition start notification
      if (isPlayerComp && CompetitionData.startWeek >= CareerManager.CurrentRoundNum && !CareerManager.IsIncidentQueued(IncidentData.EIncidentType.CupStartInfo, CompetitionData.id))
         CareerManager.AddInfoIncident(IncidentData.EIncidentType.CupStartInfo, CompetitionData.id);

      // generate filler teams
      int fillerCountToGenerate = 0;
      // Every group is padded to the size of group 0, with a floor of 4. Example: groups of 3, 3,
      // 2, 2 need 1 + 1 + 2 + 2 = 6 fillers to reach 4 each. With no mappings at all, each group
      // gets 4 fillers.
      int minTeamsInGroup = Mathf.Max(4, m_competitionTeamPools[0].Teams.Count);
      foreach (TeamPool pool in m_competitionTeamPools)
      {
         if (pool.Teams.Count < minTeamsInGroup)
            fillerCountToGenerate += minTeamsInGroup - pool.Teams.Count;
      }

      List<TeamData> fillerTeams = null;
      if (fillerCountToGenerate > 0)
      {
         // All fillers are generated in one batch and saved before being handed out to the groups.
         fillerTeams = FillerTeams.Generate(FillerTeams.ECupType.ChampionsLeague, fillerCountToGenerate, CompetitionData.id);
         FillerTeams.SaveAllGeneratedTeams();
      }

      // add the filler teams to each group then generate the standings
      foreach (TeamPool pool in m_competitionTeamPools)
      {
         // add filler teams to league groups that are smaller than minTeamsInGroup
         if (pool.Teams.Count < minTeamsInGroup)
         {
            // fillerTeams is non-null here, since any group below the minimum also raised
            // fillerCountToGenerate above zero. Each filler is removed once placed, so it lands in
            // one group only.
            int fillerTeamsToAdd = minTeamsInGroup - pool.Teams.Count;
            for (int i = 0; i < fillerTeamsToAdd; ++i)
            {
               TeamData fillerTeam = fillerTeams.RandomElement();
               pool.AddTeam(fillerTeam);
               fillerTeams.Remove(fillerTeam);
            }
         }

         // Standings are generated after padding so filler teams get rows too.
         pool.GenerateStandings();
         pool.Standings.SaveNewStandings(CompetitionData.id, pool.GroupNum);
      }
      // Matchups need every group at full size, so they come after all padding.
      GenerateMatchups(saveMatchupsToDB);

      // save the mappings
      if (fillerCountToGenerate > 0)
         SaveTeamMappings();
   }

   /// <summary>
   /// Called at the end of a competition
   /// </summary>
   public override void EndCompetition()
   {
      // create results screen
      if (CareerManager.PlayerLeague == this)
         CreateResult();

      // promotions
      DoPromotionPlaces();

      // delete the comp mapping if this was an international league
      if (CompetitionData.competitionLocaleId == CompetitionDefines.ECompetitionLocale.Continent)
         CareerDataManager.DeleteTeamCompMappings(CompetitionData.id);

      // remember the competition in the week summary
      if (CompetitionData.competitionLocaleId == CompetitionDefines.ECompetitionLocale.Nation)
         WeekSummary.AddEndedCompetition(this);
   }

   /// <summary>
   /// Called during the mid-season break (before carry-overs get cleared)
   /// </summary>
   public override void SeasonEnd() {}

   /// <summary>
   /// Cleanup any runtime data from this season (only once the new season has fully started)
   /// </summary>
   public override void SeasonCleanup()
   {
      foreach (TeamPool t in m_competitionTeamPools)
      {
         // Pools whose standings were never generated are skipped.
         if (t.Standings != null)
            t.Standings.Clear(CompetitionData.id);
      }

      // reset fixtures data
      if (Fixtures != null)
         ClearFixtures();
   }
   #region Protected Calls
   /// <summary>
   /// Populates the team pool based on whether it is an international/ nation comp
   /// </summary>
   protected override void GetCompetitionTeams()
   {
      switch (CompetitionLevel)
      {
         case CompetitionDefines.ECompetitionLevel.Club:
            GetClubTeams();
            break;
         case CompetitionDefines.ECompetitionLevel.International:
            GetInternationalTeams();
            break;
      }
   }

   /// <summary>
   /// Gets the club nation/ world comp teams
   /// </summary>
   private void GetClubTeams()
   {
      switch (CompetitionLocale)
      {
         case CompetitionDefines.ECompetitionLocale.Nation:
            GetNationalLeagueTeams();
            break;
         case CompetitionDefines.ECompetitionLocale.Continent:
            GetContinentalLeagueTeams();
            break;
      }
   }

   /// <summary>
   /// Get or create teams for a national league
   /// </summary>
   private void GetNationalLeagueTeams()
   {
      // check for ongoing comp first, this season will have teams linked and in a specific order (they may have promoted/ relegated this season)
      List<TeamCompetitionMapping> ongoing = CareerDataManager.GetTeamsOfOngoingCompetition(CompetitionData.id);
      // Mappings from an ongoing season take precedence over league rank, because promotions or
      // relegations this season may have moved teams out of the rank-based set. A national league
      // uses a single group, so every team goes into pool 0.
      if (ongoing.Count > 0)
      {
         // grab all the team ids to retrieve with a single query
         List<int> teamIds = new List<int>();
         foreach (TeamCompetitionMapping mapping in ongoing)
            teamIds.Add(mapping.teamId);

         // One query for all ids instead of one per mapping.
         List<TeamData> loadedTeams = CareerTeamDataManager.GetTeams(teamIds);
         foreach (TeamData team in loadedTeams)
         {
            m_competitionTeamPools[0].AddTeam(team);
         }
      }
      else
      {
         // get non-fixed teams
         List<TeamData> teamData = CareerTeamDataManager.GetTeamsByLeagueRank(CompetitionData.countryId, CompetitionData.leagueRank);
         foreach (TeamData team in teamData)
         {
            m_competitionTeamPools[0].AddTeam(team);
         }
      }
   }

   /// <summary>
   /// Handles getting the international competition team participants
   /// </summary>
   private void GetContinentalLeagueTeams()
   {
      // sanity check
      if (PromotionsTo == null)
      {
         // With no promotion mappings there is nothing to fill, so the pools are left empty.
         Debug.LogError("LeagueCompetition.GetContinentalLeagueTeams - No places promote to this competition");
         return;
      }

      int playerCountryId = CareerManager.PlayerData.countryId;
      List<TeamData> inComp = new List<TeamData>();
      int requiredTeams = 0;
      bool promotedFromPlayerCountry = true;
      int fillerTeamsNeeded = 0;

      // find out how many teams we need
      foreach (CompetitionPromotionMapping promo in PromotionsTo)
      {
         // don't include previous season
         promotedFromPlayerCountry = true;
         switch (promo.qualificationTypeId)
         {
            case CompetitionDefines.EPromotionQualificationType.ChampionsLeague:
            case CompetitionDefines.EPromotionQualificationType.CupWinners:
            case CompetitionDefines.EPromotionQualificationType.EuropaLeague:
            case CompetitionDefines.EPromotionQualificationType.PreviousSeason:
               promotedFromPlayerCountry = false;
               break;
            case CompetitionDefines.EPromotionQualificationType.QualTournament:
               promotedFromPlayerCountry = false;
               fillerTeamsNeeded += promo.fillerTeamCount;
               break;
         }

         // Each mapping not of a cup, previous-season or qualifying-tournament type accounts for
         // exactly one team. QualTournament mappings add their filler count instead.
         if (promotedFromPlayerCountry)
            ++requiredTeams;
      }

      // add next season's teams first, if any (remove from the list of in-comp teams)
      AddNextSeasonPromotions(ref inComp);

      // check for an ongoing competition (workaround so the same teams are in the comp if players die and move between midseason)
      List<TeamCompetitionMapping> ongoing = CareerDataManager.GetTeamsOfOngoingCompetition(CompetitionData.id);
      // When an ongoing competition exists, the player's country is taken as already represented,
      // so its mappings are skipped in the draw below.
      bool hasExistingComp = true;
      if (ongoing.Count == 0)
      {
         hasExistingComp = false;
      }
      else
      {
         // Ongoing teams only top inComp up to requiredTeams; teams added from next season's
         // promotions count first.
         foreach (TeamCompetitionMapping mapping in ongoing)
         {
            // check that we need a few more teams
            if (inComp.Count < requiredTeams)
            {
               TeamData team = CareerTeamDataManager.GetTeam(mapping.teamId);
               inComp.Add(team);
            }
            else
               break;
         }
      }

      // add from the promotion places
      if (inComp.Count < requiredTeams)
      {
         TeamData currentTeam = null;

         // cache the team lists of each valid country we need to promote 2nd or 3rd teams from (this will stop us needing to get non-promoting leagues' teams of a single division)
         Dictionary<int, List<TeamData>> cachedTeams = new Dictionary<int, List<TeamData>>();
         List<TeamData> divisionTeams = null;
         foreach (CompetitionPromotionMapping promo in PromotionsTo)
         {
            // don't include previous season
            promotedFromPlayerCountry = true;
            switch (promo.qualificationTypeId)
            {
               case CompetitionDefines.EPromotionQualificationType.ChampionsLeague:
               case CompetitionDefines.EPromotionQualificationType.CupWinners:
               case CompetitionDefines.EPromotionQualificationType.EuropaLeague:
               case CompetitionDefines.EPromotionQualificationType.PreviousSeason:
               case CompetitionDefines.EPromotionQualificationType.QualTournament:
                  promotedFromPlayerCountry = false;
                  break;
               case CompetitionDefines.EPromotionQualificationType.LeagueTopOne:
                  break;
               case CompetitionDefines.EPromotionQualificationType.LeagueTopThree:
                  break;
               case CompetitionDefines.EPromotionQualificationType.LeagueTopFour:
                  break;
               case CompetitionDefines.EPromotionQualificationType.LeagueTopTwo:
                  break;
               case CompetitionDefines.EPromotionQualificationType.LeagueLast:
                  break;
               case CompetitionDefines.EPromotionQualificationType.Knockout:
                  break;
            }

            if (promotedFromPlayerCountry)
            {
               // One competition is loaded per league-type mapping.
               CompetitionData inCompData = CareerDataManager.GetCompetition(promo.promoteFromCompId);

               // don't grab the player's own league again as we know it already participated
               if (hasExistingComp && inCompData.countryId == playerCountryId)
                  continue;

               // get team list from cache, if possible to save a hit to the DB
               if (!cachedTeams.TryGetValue(inCompData.id, out divisionTeams))
               {
                  // Cached per competition id. Drawn teams are removed from the cached list, so
                  // two mappings from the same division never draw the same team.
                  divisionTeams = CareerTeamDataManager.GetTeamsByLeagueRank(inCompData.countryId, inCompData.leagueRank);
                  cachedTeams[inCompData.id] = divisionTeams;
               }

               // get a random team from the pool
               do
               {
                  if (divisionTeams.Count == 0)
                  {
                     Debug.LogError("No more foreign teams! Competition: " + CompetitionData.name);
                     currentTeam = null;
                     break;
                  }

                  // Redraws until a team not already in a continental competition comes up. An
                  // emptied list ends the draw with no team, and the break below then stops
                  // filling from every remaining mapping.
                  currentTeam = divisionTeams.RandomElement();
                  divisionTeams.Remove(currentTeam);
               } while (CareerDataManager.IsTeamInContinentalCompetition(currentTeam.id));

               if (currentTeam != null)
               {
                  inComp.Add(currentTeam);
                  currentTeam = null;
               }
               else
                  break;

               // check if we have all that we need
               if (inComp.Count >= requiredTeams)
                  break;
            }
         }
      }

      // add any filler teams needed
      if (fillerTeamsNeeded > 0)
      {
         // Filler teams for QualTournament places are added regardless of how many real teams were
         // found.
         inComp.AddRange(FillerTeams.Generate(FillerTeams.ECupType.ChampionsLeague, fillerTeamsNeeded, CompetitionData.id));
      }


      // shuffle & distribute equally, hence why we needed the league rotate previously to create new places
      inComp.Shuffle();
      for (int i = 0; i < inComp.Count; ++i)
      {
         // After the shuffle, teams are dealt round-robin, so group sizes differ by at most one.
         m_competitionTeamPools[i % NumOfGroups].Teams.Add(inComp[i]);
      }
   }
   #endregion

   /// <summary>
   /// Creates the fixtures list, with a single week per matchup
   /// </summary>
   protected override void CreateFixtures()
   {
      // get the no of teams in the comp
      int totalTeams = GetNoOfQualifiers();

      // count the real teams we have
      int currentTeams = 0;
      foreach (TeamPool group in m_competitionTeamPools)
         currentTeams += group.Teams.Count;

      // Group = NumOfGroups
      // M-T = CumulativeMaxTeams / NumOfGroups
      // Season = Group * M-T * 2 (1 x Home and Away)
      // no. of weeks = Season * 2
      // no. of rounds = no. of weeks * 1
      int groupCount = Mathf.Max(1, NumOfGroups);
      // Each group plays a double round robin. An even group of n needs n - 1 weeks per half; an
      // odd group needs n, with one team idle each week. Example: 20 teams in 1 group gives 19 +
      // 19 = 38 weeks; 10 teams in 2 groups gives 5 per group, so 5 + 5 = 10 weeks.
      int teamsPerGame = Mathf.CeilToInt((float)totalTeams / groupCount);
      int teamsInHalfSeason = teamsPerGame % 2 == 0 ? teamsPerGame - 1 : teamsPerGame;
      int seasonTime = teamsInHalfSeason * 2;
      int halfSeasonTime = CompetitionData.startWeek + seasonTime / 2;

      // Create placeholder Fixtures
      Fixtures fixtures = null;
      // Placeholder weeks are always created. Matchups are only filled when every qualifier is
      // already present; otherwise the weeks stay empty until GenerateMatchups runs later, as
      // SetupNewlyPopulatedCompetition does.
      m_competitionFixtures = new SortedList<int, Fixtures>(seasonTime);
      for (int i = CompetitionData.startWeek; i < seasonTime + CompetitionData.startWeek; ++i)
      {
         // Weeks from halfSeasonTime onward are flagged as the second half, e.g. startWeek 1 with
         // 38 weeks flags weeks 20 to 38.
         fixtures = new Fixtures(i, CompetitionData.id, (i >= halfSeasonTime ? 2 : 1));
         m_competitionFixtures[fixtures.weekNum] = fixtures;
      }

      // now fill in the matchups
      if (totalTeams == currentTeams)
         GenerateMatchups();

      // log the fixtures
      base.CreateFixtures();
   }

   /// <summary>
   /// Generates the matchups for all competition fixtures
   /// </summary>
   private List<TeamData> GenerateMatchups(bool saveMatchupsToDB = false)
   {
      int numOfGroups = Mathf.Max(1, NumOfGroups);
      // Pairs per week come from group 0, the largest group when teams are dealt round-robin. A
      // smaller group runs out of pairs and hits the count check below.
      int halfSize = Mathf.CeilToInt(m_competitionTeamPools[0].Teams.Count * 0.5f);
      List<TeamData> allCompetitionData = null;
      List<TeamData> homeTeams = new List<TeamData>(halfSize);
      List<TeamData> awayTeams = new List<TeamData>(halfSize);
      // Collected only when saving, then written in one batch after all groups.
      List<MatchUp> matchUps = saveMatchupsToDB ? new List<MatchUp>() : null;

      for (int i = 0; i < numOfGroups; ++i)
      {
         // take a copy of the teams in the pool then shuffle it (don't shuffle the actual pool team list as the next group may be based on the order of the team data)
         allCompetitionData = new List<TeamData>(m_competitionTeamPools[i].Teams);
         homeTeams.Clear();
         awayTeams.Clear();

         // this shuffles in-place, saving us a new collection
         allCompetitionData.Shuffle();

         // split the current pool's teams 50/50 and populate with match ups
         int index = 0;
         // The alternating split leaves home at most one longer than away. The dummy added below
         // then evens the two lists.
         foreach (TeamData curTeam in allCompetitionData)
         {
            // split 50/50
            if (index % 2 == 0)
               homeTeams.Add(curTeam);
            else
               awayTeams.Add(curTeam);

            ++index;
         }

         // teams haven't divided evenly, make a dummy team to stop nulls later
         if (allCompetitionData.Count % 2 != 0)
            awayTeams.Add(new TeamData() { id = 0, name = "Footy", leagueRank = 0 });

         // populate the fixtures
         TeamData homeTeam, awayTeam;
         foreach (Fixtures fixtures in m_competitionFixtures.Values)
         {
            for (int i2 = 0; i2 < halfSize; ++i2)
            {
               if (i2 >= homeTeams.Count || i2 >= awayTeams.Count)
               {
                  Debug.LogError("List count invalid! Competition: " + CompetitionData.name);
                  break;
               }

               homeTeam = homeTeams[i2];
               awayTeam = awayTeams[i2];
               // Sides swap by week parity, so a pairing alternates home and away from week to
               // week. Pairings with the dummy are still created and carry team id 0.
               if (homeTeam != null && awayTeam != null)
               {
                  MatchUp matchUp = null;

                  // HOME
                  if (fixtures.weekNum % 2 == 0)
                  {
                     matchUp = new MatchUp(fixtures.weekNum, CompetitionData.id, homeTeam.id, awayTeam.id, 0, 0, 0, 0);
                  }
                  // AWAY
                  else
                  {
                     matchUp = new MatchUp(fixtures.weekNum, CompetitionData.id, awayTeam.id, homeTeam.id, 0, 0, 0, 0);
                  }

                  fixtures.AddMatchUp(matchUp); // local usage
                  if (matchUps != null)
                     matchUps.Add(matchUp); // save to db
               }
            }

            // rotate teams in lists EXCEPT FIRST TEAM IN THE FIRST LIST
            if (!RotateTeams(ref homeTeams, ref awayTeams))
            {
               Debug.LogError("Not enough teams to rotate! Competition: " + CompetitionData.name);
            }
         }
      }

      if (matchUps != null)
         DatabaseManager.Instance.InsertObjects(matchUps);
      // Returns the shuffled copy of the last group processed.
      return allCompetitionData;
   }
   /// <summary>
   /// Loads cup and standings data
   /// </summary>
   public override bool Load()
   {
      List<TeamCompetitionMapping> teamMappings = CareerDataManager.GetTeamsOfOngoingCompetition(CompetitionData.id);
      // Pools must exist before the mappings populate them, and standings are generated before
      // they are loaded into.
      CreateTeamPools();
      PopulateTeamPool(teamMappings);

      // load standings
      int numCycles = Mathf.Max(1, NumOfGroups);
      for (int i = 0; i < numCycles; ++i)
      {
         m_competitionTeamPools[i].GenerateStandings();
         m_competitionTeamPools[i].Standings.LoadStandings(CompetitionData.id, i);
      }

      // load fixtures
      List<Fixtures> fixturesData = CareerDataManager.LoadFixtures(CompetitionData.id);
      m_competitionFixtures = new SortedList<int, Fixtures>(fixturesData.Count);
      try
      {
         foreach (Fixtures fixtures in fixturesData)
         {
            // SortedList.Add throws on a duplicate week number. The exception is logged and false
            // is returned.
            m_competitionFixtures.Add(fixtures.weekNum, fixtures);
         }
      }
      catch (System.Exception e)
      {
         Debug.LogException(e);
         return false;
      }
      return true;
   }

   /// <summary>
   /// Gets the fixtures by round number
   /// </summary>
   /// <param name="roundNum">round, not week, number</param>
   public Fixtures GetRoundNum(int roundNum)
   {
      Debug.Log("GetRoundNum: roundNum " + roundNum);
      return Fixtures[roundNum];
   }

   /// <summary>
   /// Determines whether this competition is the highest division of this country in this competition type
   /// </summary>
   private bool IsTopDivisionCheck()
   {
      // we don't want the feeder comps, FAC or County where teams get promoted from (in same comp type) other leagues
      if (PromotionsFrom.Count == 0)
         return true;

      bool result = true;
      CompetitionData toComp = null;
      foreach (var promotion in PromotionsFrom)
      {
         // only league promotions are of interest
         if (promotion.qualificationTypeId != CompetitionDefines.EPromotionQualificationType.Promotion)
            continue;

         // Stops at the first Promotion mapping that leads to a higher league of this country and
         // locale.
         toComp = CareerDataManager.GetCompetition(promotion.promoteToCompId);

         // a league of the same type in the same country and locale sits above this one
         if ((toComp.competitionTypeId == CompetitionData.competitionTypeId || toComp.competitionTypeId == CompetitionDefines.ECompetitionType.LeagueContinuation) && 
            (toComp.countryId == CompetitionData.countryId && toComp.competitionLocaleId == CompetitionData.competitionLocaleId))
         {
            result = false;
            break;
         }
      }

      return result;
   }

   /// <summary>
   /// Rotates the teams so the 1st team will play the 2nd teams first in the round, then play the rest of the teams and keep shifting up 1 in shuffled order each week
   /// </summary>
   private bool RotateTeams(ref List<TeamData> list1, ref List<TeamData> list2)
   {
      // sanity checks, check less than 2 as we should have 4 teams in our param lists (2 halves) but we want to rotate the 2nd team in list2 down as well
      if (list1.Count < 2 || list2.Count == 0)
      {
         // Both lists are left untouched when list1 has fewer than 2 teams or list2 is empty, e.g.
         // a two-team group.
         return false;
      }

      // get the 2nd item out of list1
      TeamData tempWeek = list1[1];
      list1.Remove(tempWeek);

      // get the last item out of list2 and add to the end of list1
      TeamData tempLastWeek = list2[list2.Count - 1];
      list2.Remove(tempLastWeek);
      list1.Add(tempLastWeek);

      // add the stored item from list1 onto the front of list2
      list2.Insert(0, tempWeek);

      return true;
   }
}
