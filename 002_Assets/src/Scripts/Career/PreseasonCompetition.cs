using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's team plays one match against each team in the single pool.
/// </summary>
public class PreseasonCompetition : Competition
{
	public PreseasonCompetition(CompetitionData competitionData) : base(competitionData)
	{
	}

	public override void SetupCompetition()
	{
		// Teams must exist before fixtures, because the fixtures are built from the pool.
		CreateTeams();
		CreateFixtures();
		SaveTeams();
	}

	public override void PostSetup()
	{
		// Teams are set up in CreateTeams().
		OverrideDataConnections(false);
	}

	/* Preseason doesn't have anything to save beyond what setup saves. */
	public override void SaveCompetition()
	{
	}

	/* Preseason happens at the start of a season. This function would have been called whenever
	   the start of a season was detected and the previous competition was in the database. 
	   However, since the previous competition is cleaned when the season ends, there is no
	   danger of it appearing by accident. */
	public override void SetupNewlyPopulatedCompetition(bool saveMatchupsToDB)
	{
	}

	public override void EndCompetition()
	{
		AchievementHandler.RegisterPreseasonEnd();
	}

	/* Seasons end by a leagt or finals completing, so there is nothing happening here.*/
	public override void SeasonEnd()
	{
	}

	/* Since all other comptetions are saved to the disk individually, and this one is not,
	   the cleanup means deleting all traces of it from memory. */
	public override void SeasonCleanup()
	{
		// Clearing is skipped when there are no fixtures; the team mappings are deleted either
		// way.
		if (Fixtures != null)
			ClearFixtures();

		CareerDataManager.DeleteTeamCompMappings(CompetitionData.id);
	}

	// Gets only teams from the next division to be added to the preseason
	protected override void GetCompetitionTeams()
	{
		CompetitionData playerLeague = CareerManager.PlayerLeague.CompetitionData;
		List<TeamData> teams = CareerTeamDataManager.GetTeamsByLeagueRank(-1, playerLeague.leagueRank, CareerManager.PlayerTeamId, CompetitionData.duration,
			true);

		foreach (TeamData team in teams) {
			// Every team goes into the first pool, which is the only one used here.
			m_competitionTeamPools[0].AddTeam(team);
		}
	}

	protected override void CreateFixtures()
	{
		int poolCount = m_competitionTeamPools[0].Teams.Count;
		m_competitionFixtures = new SortedList<int, Fixtures>(poolCount);

		for (int i = 0; i < poolCount; i++) {
			// Weeks run -1 to -N; sorted ascending, three teams give keys -3, -2, -1.
			int weekNum = -(i + 1);
			m_competitionFixtures.Add(weekNum, new Fixtures(weekNum, CompetitionData.id, 1));
			// Random.Range with int bounds excludes the upper bound, so home and away are an even
			// split of 0 or 1.
			bool playerHome = Random.Range(0, 2) == 0;
			if (playerHome) {
				m_competitionFixtures[weekNum].AddMatchUp(new MatchUp(weekNum, CompetitionData.id, CareerManager.PlayerTeamId,
					m_competitionTeamPools[0].Teams[i].id));
			} else {
				m_competitionFixtures[weekNum].AddMatchUp(new MatchUp(weekNum, CompetitionData.id, m_competitionTeamPools[0].Teams[i].id,
					CareerManager.PlayerTeamId));
			}
		}

		base.CreateFixtures();
	}

	// Save a single round of the preseason, just like the league does. Won't migrate to the next season.
	public override void QueueSaveData(int roundNum, bool onlyFixtures = false)
	{
		// Always passes true, so only fixtures are queued whatever the caller asks.
		base.QueueSaveData(roundNum, true);
	}

	// Load the preseason when a save is loaded
	public override bool Load()
	{
		// Populate team pool
		List<TeamCompetitionMapping> teamCompetitionMappings =
			CareerDataManager.GetTeamsOfOngoingCompetition(CompetitionData.id);
		// Pools must exist before they are filled from the mappings.
		CreateTeamPools();
		PopulateTeamPool(teamCompetitionMappings);

		List<Fixtures> loadedFixtures = CareerDataManager.LoadFixtures(CompetitionData.id);

		m_competitionFixtures = new SortedList<int, Fixtures>(loadedFixtures.Count);

		try {
			foreach (Fixtures roundFixture in loadedFixtures) {
				// Add throws on a duplicate week; the error is logged and the load reports
				// failure.
				m_competitionFixtures.Add(roundFixture.weekNum, roundFixture);
			}
		} catch (System.Exception e) {
			Debug.LogException(e);
			return false;
		}

		return true;
	}
}
