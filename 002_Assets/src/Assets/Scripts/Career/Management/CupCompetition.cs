/*
 * Runs a knockout cup in career mode. It gathers entrants from source competitions, spreads them
 * over group team pools and pairs them into matchups for each leg, then stores standings, fixtures
 * and team-to-competition mappings through CareerDataManager and DatabaseManager. SetupCompetition
 * builds a fresh cup. SetupNewlyPopulatedCompetition rebuilds the pairings once the stored
 * entrants are known, and Load restores pools, standings and fixtures from storage.
 * m_competitionTeamPools and m_competitionFixtures are the state that setup, saving and cleanup
 * all walk. At season end, IsCupFinal decides whether winning this cup raises win incidents,
 * achievements and a result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class CupCompetition : Competition
{
	/// <summary>
	/// Filled lazily by IsCupFinal. Null means not yet computed; once set, the cached answer is
	/// reused for the object's lifetime.
	/// </summary>
	private bool? m_isCupFinal;

	public CupCompetition(CompetitionData competitionData) : base(competitionData)
	{
	}
	
	/// <summary>
	/// Club cups create teams and fixtures only for NationalRegion or Continent locales; any other
	/// club locale only saves teams. International cups always create fixtures, but create teams up
	/// front only when PromotionsTo is empty.
	/// </summary>
	public override void SetupCompetition()
	{
		switch( CompetitionLevel)
		{
		    case CompetitionDefines.ECompetitionLevel.Club:
		        if( CompetitionLocale == CompetitionDefines.ECompetitionLocale.NationalRegion ||
                    CompetitionLocale == CompetitionDefines.ECompetitionLocale.Continent)
		        {
		            CreateTeams();
		            CreateFixtures();
		        }
		        break;
		    case CompetitionDefines.ECompetitionLevel.International:
		        if( PromotionsTo.Count == 0)
		            CreateTeams(); // no promotions, create all teams from the start
		        CreateFixtures();
		        break;
		}
		
		SaveTeams();
	}
	
	public override void PostSetup()
	{
		OverrideDataConnections(true);
	}
	
	public override void SaveCompetition()
	{
		// Writes one standings set per pool, keyed by competition id and the pool's group number.
		foreach( TeamPool teamPool in m_competitionTeamPools)
			teamPool.Standings.SaveNewStandings(CompetitionData.id, teamPool.GroupNum);
	}
	
	/// <summary>
	/// Called once the real entrants of this cup are stored. It assigns them to groups, pads odd
	/// groups with generated filler teams, saves fresh standings, and replaces every fixture's
	/// matchups in storage.
	/// </summary>
	public override void SetupNewlyPopulatedCompetition(bool saveMatchupsToDB)
	{
		CreateTeamPools();

		List<TeamCompetitionMapping> teamMappings = CareerDataManager.GetTeamsOfOngoingCompetition(CompetitionData.id);
		bool hasPlayerTeam = false;
                    
		for (int i = 0; i < teamMappings.Count; ++i)
		{
		    var mapping = teamMappings[i];
			// Assigns groups round-robin and stores each one. With 3 groups, mappings 0 to 5 land
			// in groups 0, 1, 2, 0, 1, 2.
			mapping.groupId = i % NumOfGroups;
            m_competitionTeamPools[mapping.groupId].AddTeam(CareerTeamDataManager.GetTeam(mapping.teamId));
			CareerDataManager.UpdateTeamGroup(mapping.id, mapping.groupId);

			if (!hasPlayerTeam)
			{
				hasPlayerTeam = (mapping.teamId == CareerManager.PlayerTeamId);
			}
		}

		// The start-info incident is queued only for the player's team, only while the cup's start
		// week has not passed, and never twice for the same competition.
		if (hasPlayerTeam && (CompetitionData.startWeek >= CareerManager.CurrentRoundNum))
		{
			if (!CareerManager.IsIncidentQueued(IncidentData.EIncidentType.CupStartInfo, CompetitionData.id))
			{
				CareerManager.AddInfoIncident(IncidentData.EIncidentType.CupStartInfo, CompetitionData.id);
			}
		}

		// Counts odd-sized pools once per fixtures entry, so two legs with one odd pool give a
		// count of 2.
		int numOfTeamsWithoutOpponent = 0;
		foreach (Fixtures fixtures in m_competitionFixtures.Values)
		{
			foreach (TeamPool teamPool in m_competitionTeamPools)
			{
				int count = teamPool.Teams.Count;

				if ((count % 2) != 0)
					numOfTeamsWithoutOpponent++;
			}
		}
		
		// filler stays null when no pool is odd; the block that reads it is guarded by the same
		// condition.
		List<TeamData> filler = null;

		if (numOfTeamsWithoutOpponent > 0)
		{
			filler = FillerTeams.Generate(FillerTeams.ECupType.ChampionsLeague, numOfTeamsWithoutOpponent, CompetitionData.id);
			FillerTeams.SaveAllGeneratedTeams();
		}

		if (numOfTeamsWithoutOpponent > 0)
		{
            // Each odd pool receives one random filler team, which is removed from the list so it
            // is placed only once. The loops stop as soon as the list is empty. After the first
            // fixtures entry the pools are even, so later entries add nothing.
            foreach (Fixtures fixtures in m_competitionFixtures.Values)
			{
				foreach (TeamPool teamPool in m_competitionTeamPools)
				{
					if ((teamPool.Teams.Count % 2) != 0)
					{
                        var t = filler.RandomElement();

                        teamPool.AddTeam(t);
                        filler.Remove(t);

					}

					if (filler.Count == 0)
						break;
				}

				if (filler.Count == 0)
					break;
			}			
		}

		// Standings are generated after the fillers join, so filler teams get table rows too.
		foreach (TeamPool teamPool in m_competitionTeamPools)
		{
			teamPool.GenerateStandings();
			teamPool.Standings.SaveNewStandings(CompetitionData.id, teamPool.GroupNum);
		}

		foreach (Fixtures fixtures in m_competitionFixtures.Values)
		{
			// Deletes any matchups already stored for this week before rebuilding them from the
			// current pools.
			fixtures.ClearMatchups();

			foreach (TeamPool teamPool in m_competitionTeamPools)
			{
				// Should never happen
				if ((teamPool.Teams.Count % 2) != 0)
				{
	        		teamPool.Teams.Add(new TeamData()
	        		{
	        			id = 0,
	        			name = "Footy",
	        			leagueRank = 0
	        		});

					Debug.LogError("Footy TEAM ADDED -> SHOULD NEVER HAPPEN!");
				}

				// Pairs teams by the same rules as CreateFixtures, but takes the leg from the
				// stored fixtures. First-meet-last pairs the outermost teams: with 6 teams it
				// yields (0,5), (1,4), (2,3).
				if (CompetitionData.firstMeetLastMode)
				{
    				int j = 0;
    				int K = teamPool.Teams.Count-1;

                    for (int i = 0; i < teamPool.Teams.Count; i += 2)
    				{
                        TeamData awayTeam = teamPool.Teams[j];
                        TeamData homeTeam = teamPool.Teams[K];

    	                if (fixtures.leg == 1)
    	                    fixtures.AddMatchUp(new MatchUp(fixtures.weekNum, CompetitionData.id, awayTeam.id, homeTeam.id));
    	                else
    	                    fixtures.AddMatchUp(new MatchUp(fixtures.weekNum, CompetitionData.id, homeTeam.id, awayTeam.id));
    					
    					j++;
    					K--;
                    }

				}
				else
				{
                    // Otherwise neighbours are paired, (0,1), (2,3) and so on; index i + 1 is
                    // read, so the pool count must be even.
                    for (int i = 0; i < teamPool.Teams.Count; i += 2)
					{
                        TeamData awayTeam = teamPool.Teams[i];
                        TeamData homeTeam = teamPool.Teams[i + 1];

						if (fixtures.leg == 1)
    	                    fixtures.AddMatchUp(new MatchUp(fixtures.weekNum, CompetitionData.id, awayTeam.id, homeTeam.id));
	                    else
    	                    fixtures.AddMatchUp(new MatchUp(fixtures.weekNum, CompetitionData.id, homeTeam.id, awayTeam.id));
					}
				}
			}
			// The rebuilt matchups for this week are written in one batch.
			DatabaseManager.Instance.InsertObjects(fixtures.MatchUps);
		}

		// Team mappings are written again only when filler teams joined the pools.
		if (numOfTeamsWithoutOpponent > 0)
			SaveTeamMappings();		
	}

	/// <summary>
	/// Promotion places are always handed out. The win incident, achievement and week-summary entry
	/// follow only when this cup is a final, and each result team equal to the player's team
	/// triggers the rewards.
	/// </summary>
	public override void EndCompetition()
	{
		DoPromotionPlaces();

		if (IsCupFinal(true) )
		{
			List<int> teams = GetResultTeams(true);
			foreach (int key in teams)
			{
				if (key == CareerManager.PlayerTeamId)
				{
					CareerManager.AddInfoIncident(IncidentData.EIncidentType.CupWonInfo, CompetitionData.id);
					AchievementHandler.RegisterCompetitionWin(this);
				}
			}
			WeekSummary.AddEndedCompetition(this);
		}
	}

	/// <summary>
	/// A result record is created only when this is a final and the player's team is among its
	/// result teams.
	/// </summary>
	public override void SeasonEnd()
	{
		if (IsCupFinal(true) )
		{
			if (GetResultTeams(true).Contains(CareerManager.PlayerTeamId))
			{
				CreateResult();
			}
		}
	}

	/// <summary>
	/// Wipes this season's standings for every pool, the fixtures if they exist, and all
	/// team-to-competition mappings of this cup, so the next season starts empty.
	/// </summary>
	public override void SeasonCleanup()
	{
		for (int i = 0; i < m_competitionTeamPools.Count; ++i)
		{
			m_competitionTeamPools[i].Standings.Clear(CompetitionData.id);
		}

		if (Fixtures != null)
		{
			ClearFixtures();
		}

		CareerDataManager.DeleteTeamCompMappings(CompetitionData.id);
	}

	/// <summary>
	/// Collects entrants from the PromotionsTo mappings, then shuffles them and deals them out to
	/// the group pools. Continental club cups follow their own path; every other cup reads each
	/// mapping's qualification code and pulls teams accordingly.
	/// </summary>
	protected override void GetCompetitionTeams()
	{
		List<TeamData> teamsToAdd = new List<TeamData>();
		List<TeamCompetitionMapping> teamComps = null;

		if (CompetitionLevel == CompetitionDefines.ECompetitionLevel.Club && CompetitionLocale == CompetitionDefines.ECompetitionLocale.Continent)
		{
			// The number of entrants expected from source competitions. Mappings with codes 100,
			// 103, 104, 107 and 200 are not counted; every other code is. Code 200 instead adds
			// its fillerTeamCount to fillerCount.
			int teamsFromOuterComps = 0;
			bool testBool = true;
			int fillerCount = 0;

			foreach (CompetitionPromotionMapping promoteFrom in PromotionsTo)
			{
				testBool = true;
				switch ((int)promoteFrom.qualificationTypeId)
				{
					case 100:
						testBool = false;
						break;
					case 101:
						break;
					case 102:
						break;
					case 103:
						testBool = false;
						break;
					case 104:
						testBool = false;
						break;
					case 105:
						break;
					case 106:
						break;
					case 107:
						testBool = false;
						break;
					case 200:
						testBool = false;
						fillerCount += promoteFrom.fillerTeamCount;
						break;
				}
				if (testBool)
				{
					++teamsFromOuterComps;
				}
			}

			// Teams from AddNextSeasonPromotions fill the list first, ahead of stored mappings.
			AddNextSeasonPromotions(ref teamsToAdd);

			teamComps = CareerDataManager.GetTeamsOfOngoingCompetition(CompetitionData.id);
			TeamData tempTeam;
			bool doSetup = true; // if the source leagues are yet to be setup.
			// No stored mappings means doSetup stays false, and then leagues in the player's own
			// country are not skipped in the foreign search.
			if (teamComps.Count == 0)
			{
				doSetup = false;
			}
			else
			{
				foreach (var tc in teamComps)
				{
					// Stored entrants only top the list up to teamsFromOuterComps; any extra
					// mappings are ignored.
					if (teamsToAdd.Count < teamsFromOuterComps)
					{
						tempTeam = CareerTeamDataManager.GetTeam(tc.teamId);
						teamsToAdd.Add(tempTeam);
					}
					else
					{
						break;
					}
				}
			}

			// Special treatment as foreign leagues needs to have been setup
			if (teamsToAdd.Count < teamsFromOuterComps)
			{
				int plrCountry = CareerManager.PlayerData.countryId;
				TeamData tmpTeam = null;

				// Caches each league's team list by competition id, so teams removed by one draw
				// stay removed for later mappings from the same league.
				Dictionary<int, List<TeamData>> leaguesUsed = new Dictionary<int, List<TeamData>>();
				List<TeamData> leagueTeams = null;

				// Loop each PromotionsTo and get National first teams
				foreach (CompetitionPromotionMapping promoteFrom in PromotionsTo)
				{
					testBool = true;
					switch ((int)promoteFrom.qualificationTypeId)
					{
						case 100:
							testBool = false;
							break;
						case 101:
							break;
						case 102:
							break;
						case 103:
							testBool = false;
							break;
						case 104:
							testBool = false;
							break;
						case 105:
							break;
						case 106:
							break;
						case 107:
							testBool = false;
							break;
						case 200:
							testBool = false;
							break;
					}
					if (testBool)
					{
						CompetitionData nationalComp = CareerDataManager.GetCompetition(promoteFrom.promoteFromCompId);
						if( nationalComp.competitionLocaleId == CompetitionDefines.ECompetitionLocale.NationalRegion)
						{
							// When stored mappings exist, leagues in the player's country supply
							// no picks here.
							if ( doSetup && (nationalComp.countryId == plrCountry)) // Dont take out any from homebase
							{
								continue;
							}

							if (!leaguesUsed.TryGetValue(nationalComp.id, out leagueTeams))
							{
								leagueTeams = CareerTeamDataManager.GetTeamsByLeagueRank(nationalComp.countryId, nationalComp.leagueRank);
								leaguesUsed[nationalComp.id] = leagueTeams;
							}


							// Draws random teams, removing each one from the cached list, until it
							// finds one that is not in a continental competition. An empty list
							// logs an error and ends the draw.
							do
							{
								if (leagueTeams.Count == 0)
								{
									Debug.LogError("No more foreign teams! Competition: " + this.CompetitionData.name);
									break;
								}

								tmpTeam = leagueTeams.RandomElement();
								leagueTeams.Remove(tmpTeam);

							}
							while (CareerDataManager.IsTeamInContinentalCompetition(tmpTeam.id));
							
							// Adds one team per counting mapping; if no team was drawn, the whole
							// foreign search stops.
							if( tmpTeam != null)
							{
								teamsToAdd.Add(tmpTeam);
								tmpTeam = null;
							}
							else
							{
								break;
							}

							// Stops once the expected number of source entrants is reached.
							if( teamsToAdd.Count >= teamsFromOuterComps)
							{
								break;
							}
						}
					}
					else
					{
						continue; // other leagues are determined in another run
					}
				}
			}
			
			// Filler teams are appended last, after all real entrants.
			if (fillerCount > 0)
			{
				teamsToAdd.AddRange(FillerTeams.Generate(FillerTeams.ECupType.ChampionsLeague, fillerCount, CompetitionData.id));
			}
		}
		// All cups other than CL
		else
		{
			foreach (CompetitionPromotionMapping promoteFrom in PromotionsTo)
			{
				switch ((int)promoteFrom.qualificationTypeId)
				{
					// Code 100 takes every current entrant of the source competition or, if it has
					// none yet, every team of that country and league rank.
					case 100:
						teamComps = CareerDataManager.GetTeamsOfOngoingCompetition(promoteFrom.promoteFromCompId);
						if (teamComps.Count == 0)
						{
							CompetitionData fromComp = CareerDataManager.GetCompetition(promoteFrom.promoteFromCompId);
							teamsToAdd.AddRange(CareerTeamDataManager.GetTeamsByLeagueRank(fromComp.countryId, fromComp.leagueRank));
						}
						else
						{
							foreach (var tc in teamComps)
							{
								teamsToAdd.Add(CareerTeamDataManager.GetTeam(tc.teamId));
							}
						}
						break;
					// Code 101 takes source entrants that are not in a continental competition,
					// and code 107 takes those that are. Codes 102 to 106 add nothing here.
					case 101:
						teamComps = CareerDataManager.GetTeamsOfOngoingCompetitionNotInContinentalComp(promoteFrom.promoteFromCompId);
						foreach (var tc in teamComps)
						{
							teamsToAdd.Add(CareerTeamDataManager.GetTeam(tc.teamId));
						}
						break;
					case 102:
						break;
					case 103:
						break;
					case 104:
						break;
					case 105:
						break;
					case 106:
						break;
					case 107:
						teamComps = CareerDataManager.GetTeamsOfOngoingCompetitionInContinentalComp(promoteFrom.promoteFromCompId);
						foreach (var tc in teamComps)
						{
							teamsToAdd.Add(CareerTeamDataManager.GetTeam(tc.teamId));
						}
						break;

					// Code 200 adds generated filler teams for this cup.
					case 200:
						teamsToAdd.AddRange(FillerTeams.Generate(FillerTeams.ECupType.FA, promoteFrom.fillerTeamCount, CompetitionData.id));
						break;
				}
			}
		}
		// we need an equal number of teams in all groups
		teamsToAdd.Shuffle();

		// An uneven split only logs a warning; the teams are still dealt out.
		if( (teamsToAdd.Count % NumOfGroups) != 0)
		{
			Debug.LogWarning("CupCompetition.GetCompetitionTeams: teams are not divided evenly among the groups");
		}

		// Deals teams in turn: 10 teams into 4 groups gives pool sizes 3, 3, 2, 2.
		for (int i = 0; i < teamsToAdd.Count; ++i)
		{
			m_competitionTeamPools[i % NumOfGroups].AddTeam(teamsToAdd[i]);
		}
	}

	/// <summary>
	/// Builds one Fixtures entry per leg, keyed by week. Matchups are paired here only when the
	/// round's team count equals the number of teams in all pools; otherwise the entries stay empty
	/// until SetupNewlyPopulatedCompetition fills them.
	/// </summary>
	protected override void CreateFixtures()
	{
		m_competitionFixtures = new SortedList<int, Fixtures>();
		Fixtures currFixture = null;

		int teamsPerRound = GetNoOfTeamsInRound();
		
		int teamsInCup = 0;
		foreach (TeamPool teamPool in m_competitionTeamPools)
		{
			teamsInCup += teamPool.Teams.Count;
    	}
		
		// At least one leg is created even when legs is 0 or negative.
		int legs = Mathf.Max(CompetitionData.legs, 1);
        int currWeek = CompetitionData.startWeek;
        // Weeks between legs, by integer division: a duration of 6 over 3 rounds gives 2, so the
        // legs fall on startWeek and startWeek + 2. Each leg needs its own week, because
        // SortedList.Add throws on a duplicate key, for example when duration is smaller than
        // NumOfRounds and the interval becomes 0.
        int roundInterval = NumOfRounds > 0 ? CompetitionData.duration / NumOfRounds : 1;

        for (int j = 1; j <= legs; j++)
		{
			currFixture = new Fixtures(currWeek, CompetitionData.id, j);

			if (teamsPerRound == teamsInCup)
			{
				foreach (TeamPool teamPool in m_competitionTeamPools)
				{
	        		// An odd pool gets a placeholder team with id 0, so every team can be paired.
	        		if ((teamPool.Teams.Count % 2) != 0)
	        		{
						teamPool.Teams.Add(new TeamData()
						{
							id = 0,
							name = "Footy",
							leagueRank = 0
						});

						Debug.LogWarning("Forced to add a dummy team to cup: " + this.Name);
					}

					TeamData awayTeam, homeTeam;

					if (CompetitionData.firstMeetLastMode)
					{
	    				int j1 = 0;
	    				int j2 = teamPool.Teams.Count-1;
						
	                    for (int i = 0; i < teamPool.Teams.Count; i += 2)
	    				{
	                        awayTeam = teamPool.Teams[j1];
	                        homeTeam = teamPool.Teams[j2];

							// Leg 1 passes the pair in one order and later legs swap it, so the
							// two sides reverse between legs.
							if (j == 1)
							{
								currFixture.AddMatchUp(new MatchUp(currFixture.weekNum, CompetitionData.id, awayTeam.id, homeTeam.id));
							}
							else
							{
								currFixture.AddMatchUp(new MatchUp(currFixture.weekNum, CompetitionData.id, homeTeam.id, awayTeam.id));
							}
	    					j1++;
	    					j2--;
	                    }

					}
					else
					{
                    	for (int i = 0; i < teamPool.Teams.Count; i += 2)
						{
	                        awayTeam = teamPool.Teams[i];
	                        homeTeam = teamPool.Teams[i + 1];

							if (j == 1)
							{
								currFixture.AddMatchUp(new MatchUp(currFixture.weekNum, CompetitionData.id, awayTeam.id, homeTeam.id));
							}
							else
							{
								currFixture.AddMatchUp(new MatchUp(currFixture.weekNum, CompetitionData.id, homeTeam.id, awayTeam.id));
							}
						}
	                }
	            }
			}

			m_competitionFixtures.Add(currFixture.weekNum, currFixture);

            //Update current roundNr
            currWeek += roundInterval;
		}

		base.CreateFixtures();
	}

		/// <summary>
		/// Pools are filled from stored mappings first; then each pool's standings are generated
		/// and loaded, using the pool's index as its group number. A duplicate week in the stored
		/// fixtures makes Add throw, and that is logged and reported as a failed load.
		/// </summary>
		public override bool Load()
	{
		List<TeamCompetitionMapping> teamMappings = CareerDataManager.GetTeamsOfOngoingCompetition(CompetitionData.id);
		CreateTeamPools();
		PopulateTeamPool(teamMappings);

		for (int i = 0; i < m_competitionTeamPools.Count; ++i)
		{
			TeamPool teamPool = m_competitionTeamPools[i];
			teamPool.GenerateStandings();
			teamPool.Standings.LoadStandings(CompetitionData.id, i);
		}

		List<Fixtures> fixturesList = CareerDataManager.LoadFixtures(CompetitionData.id);

		m_competitionFixtures = new SortedList<int, Fixtures>(fixturesList.Count);
		
		try
		{
			foreach (Fixtures f in fixturesList)
			{
				m_competitionFixtures.Add(f.weekNum, f);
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
	/// Caches the first answer. includePlayoffs only affects the first call; every later call
	/// returns the cached value.
	/// </summary>
	public bool IsCupFinal(bool includePlayoffs = true)
	{
		if (!m_isCupFinal.HasValue)
			m_isCupFinal = IsCupFinalCheck(includePlayoffs);

		return m_isCupFinal.Value;
	}
	
	/// <summary>
	/// Judges from PromotionsFrom whether this cup is a final; no mappings means it is. For
	/// national club cups, the first mapping that leads to a national competition decides: a final
	/// only if includePlayoffs is set and that target is a playoff. For continental club cups, the
	/// first mapping decides: a final if its target is missing or not continental, or if that
	/// continental target starts before this cup. World and international cups fall through to
	/// true.
	/// </summary>
	private bool IsCupFinalCheck(bool includePlayoffs)
	{
		if (PromotionsFrom.Count == 0)
			return true;
			
		bool cupFinale = true;

		CompetitionData cdata = null;
		foreach (CompetitionPromotionMapping cpmap in PromotionsFrom)
		{
			if (CompetitionLevel == CompetitionDefines.ECompetitionLevel.Club)
			{
				// National
				if (CompetitionLocale == CompetitionDefines.ECompetitionLocale.NationalRegion)
				{
					cdata = CareerDataManager.GetCompetition(cpmap.promoteToCompId);
					if (cdata.competitionLocaleId == CompetitionDefines.ECompetitionLocale.NationalRegion)
					{
						if (includePlayoffs && cdata.competitionTypeId == CompetitionDefines.ECompetitionType.Playoff)
						{
							return true;
						}
						else
						{
							return false;
						}
					}
				}
				// Continent
				else if (CompetitionLocale == CompetitionDefines.ECompetitionLocale.Continent)
				{
					if (CompetitionLocale == CompetitionDefines.ECompetitionLocale.Continent)
					{
						cdata = CareerDataManager.GetCompetition(cpmap.promoteToCompId);
						if (cdata == null || cdata.competitionLocaleId != CompetitionDefines.ECompetitionLocale.Continent)
						{
							return true;
						}
						else
						{
							return cdata != null && cdata.startWeek < this.CompetitionData.startWeek;
						}
					}
				}
				// World
				else if (CompetitionLocale == CompetitionDefines.ECompetitionLocale.World)
				{

				}
			}
			// International
			else if (CompetitionLevel == CompetitionDefines.ECompetitionLevel.International)
			{

			}

		}
		return cupFinale;
	}
}
