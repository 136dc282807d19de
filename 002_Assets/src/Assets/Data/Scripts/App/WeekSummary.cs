/*
 * Chooses a single news item for a finished week and returns it through the ref header, body and
 * competition id, with a bool that says whether anything was produced. A won competition comes
 * first, drawn from the competitions queued through AddEndedCompetition. Next comes a relegation
 * that can no longer be avoided, and each competition is reported for that only once, tracked in
 * PlayerPrefs. Failing both, there is a roughly even chance of one randomly chosen story type:
 * biggest upset, biggest win, highest-scoring match or derby result. Each type is flagged in
 * PlayerPrefs once shown, and it is not offered again until all four have been used. Text comes
 * from localisation keys whose variant number is picked at random.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleSQL;

public class WeekSummary : MonoBehaviour
{
	/// <summary>
	/// Resolved lazily from DatabaseManager on first use and then cached for the static lifetime.
	/// </summary>
	static SimpleSQLManager staticDB = null;
	static SimpleSQLManager StaticDB
	{
		get 
		{
			if (staticDB == null)
				staticDB = DatabaseManager.Instance.m_staticDatabase;
			return staticDB;
		}
	}

	#region BiggestUpsetData object
	class BiggestUpsetData
	{
		/// <summary>
		/// Row shape for the upset queries. homeIsWinner is filled from the literal 1 or 0 that
		/// each query selects.
		/// </summary>
		public int homeTeamId { get; set; }
		public int awayTeamId { get; set; }
		public int competitionId { get; set; }
		public int homeTeamScore { get; set; }
		public int awayTeamScore { get; set; }
		public bool homeIsWinner { get; set; }
	}
	#endregion

	#region DerbyData object
	class DerbyData
	{
		/// <summary>
		/// One row of DerbyTeamInfo. IsDerby accepts the two teams in either order.
		/// </summary>
		public int firstTeamId { get; set; }
		public int secondTeamId { get; set; }
	}
	#endregion

	enum EType
	{
		None,
		WonCompetition,
		TeamRelegated,
		BiggestUpset,
		BiggestWin,
		HighestScoringMatch,
		DerbyResult
	}

	static SimpleSQLManager dynamicDB;
	static SimpleSQLManager DynamicDB
	{
		get
		{
			if (dynamicDB == null)
				dynamicDB = DatabaseManager.Instance.m_dynamicDatabase;
			return dynamicDB;
		}
	}

	/// <summary>
	/// Null until the first AddEndedCompetition call. It is cleared back to null after a pick, and
	/// Generate also clears it, so queued competitions last for only one Generate call.
	/// </summary>
	static List<Competition> endedCompetitions;
	public static void AddEndedCompetition(Competition competition)
	{
		if (endedCompetitions == null)
			endedCompetitions = new List<Competition>();
		endedCompetitions.Add(competition);
	}

	static void ClearEndedCompetitions()
	{
		if (endedCompetitions == null)
			return;
		endedCompetitions.Clear();
		endedCompetitions = null;
	}

	static Competition GetRandomCompetition()
	{
		if (endedCompetitions == null)
			return null;

		// Only one of the queued competitions is ever considered, and the rest are dropped
		// straight after.
		var competition = endedCompetitions.RandomElement();
		ClearEndedCompetitions();

		return competition;
	}

	public static void ResetRegulationKeys()
	{
		// Relegation reports are stored as a count plus one indexed key per entry. Deleting keys 0
		// to count-1 and then the count lets those competitions be reported again.
		int total = PlayerPrefs.GetInt("weeksummary_numregulated", 0);
		for (int i = 0; i < total; i++)
			PlayerPrefs.DeleteKey("weeksummary_regid_" + i);
		PlayerPrefs.DeleteKey("weeksummary_numregulated");
	}

	public static bool Generate(int week, ref string header, ref string body, ref int competitionId)
	{
		// show these first
		if (GenerateWonCompetition(week, ref header, ref body, ref competitionId))
			return true;
		if (GenerateTeamRegulated(week, ref header, ref body, ref competitionId))
			return true;

		// Drops any queued competitions that were not used, so they cannot surface in a later
		// week.
		ClearEndedCompetitions();
		// Random.Range with float bounds is inclusive, so about half of all calls produce no
		// random story at all.
		if (Random.Range(0, 1.0f) <= 0.5f)
		{
			for (int i = 0; i < 4; ++i)
			{
				// The chosen type's generator result is returned directly. If that type finds
				// nothing, Generate returns false and does not try another type.
				EType type = GetAvailableTypes().RandomElement();
				switch (type)
				{
					case EType.BiggestUpset:
						return GenerateBiggestUpset(week, ref header, ref body, ref competitionId);

					case EType.BiggestWin:
						return GenerateBiggestWin(week, ref header, ref body, ref competitionId);

					case EType.HighestScoringMatch:
						return GenerateHighestScoringMatch(week, ref header, ref body, ref competitionId);

					case EType.DerbyResult:
						return GenerateDerbyResult(week, ref header, ref body, ref competitionId);
				}
			}
		}

		return false;
	}

	static bool GenerateWonCompetition(int week, ref string header, ref string body, ref int competitionId)
	{
		try
		{
			var competition = GetRandomCompetition();

			if (competition == null)
				return false;

			int team = competition.GetWinningTeam();
			// Returns no story when the competition has no winner (-1) or when the winner is the
			// player's own team.
			if (team == -1 || team == CareerManager.PlayerTeamId)
				return false;

			TeamData teamData = CareerTeamDataManager.GetTeam(team);

			LanguageManager languageManager = LanguageManager.Instance;
			header = languageManager.GetTextValue(BuildHeaderKey(EType.WonCompetition));
			// Body format arguments are {0} the team name and {1} the competition's formatted
			// name.
			body = string.Format(languageManager.GetTextValue(BuildBodyKey(EType.WonCompetition)), teamData.name, competition.CompetitionData.FormattedName);
			competitionId = competition.CompetitionData.id;

			return true;
		}
		catch
		{
		}
		return false;
	}

	static bool GenerateTeamRegulated(int week, ref string header, ref string body, ref int competitionId)
	{
		try
		{
			var competitions = CareerManager.GetCompetitions(CareerManager.PlayerData.countryId);
			if (competitions.Count == 0)
				return false;

			// Competitions already reported under the indexed keys are removed, so each
			// competition can produce at most one relegation story.
			int total = PlayerPrefs.GetInt("weeksummary_numregulated", 0);
			for (int i = 0; i < total; i++)
			{
				var competition = competitions.Find(c => c.CompetitionData.id == PlayerPrefs.GetInt("weeksummary_regid_" + i, -1));
				if (competition != null)
					competitions.Remove(competition);
			}

			if (competitions.Count == 0)
				return false;

			// Check that any competition's last place can no longer be reached
			competitions.Shuffle();
			int regTeamId = -1;
			Competition regCompetition = null;
			foreach (var competition in competitions)
			{
				// Only competitions whose type and locale are both 0 are checked. Because of the
				// break below, only the first such competition after shuffling is examined,
				// whatever the outcome.
				if (competition.CompetitionType != 0 || competition.CompetitionLocale != 0)
					continue;

				var currentStandings = competition.TeamPools[0].Standings.GetSortedStandings();
				// The most negative qualification type is taken as the relegation zone size. Its
				// absolute value N picks the standings entry just above the bottom N. For example,
				// with 20 teams and -3, the index is 20 - 3 - 1 = 16, which is 17th place.
				var possList = competition.PromotionsFrom.FindAll(p => p.qualificationTypeId < 0);
				possList.Sort((p1, p2) => p1.qualificationTypeId.CompareTo(p2.qualificationTypeId));
				StandingsEntry regEntry = currentStandings[currentStandings.Count - Mathf.Abs((int)possList[0].qualificationTypeId) - 1];
				StandingsEntry lastEntry = currentStandings[currentStandings.Count - 1];

				// The last-placed team is treated as relegated when winning every remaining match
				// at 3 points each still leaves it below that team. For example, 20 points with 4
				// matches left gives at most 32, which is short of 33.
				if (lastEntry.Points + 3 * competition.GetNumLeagueMatchesRemaining(week, false) < regEntry.Points)
				{
					regTeamId = lastEntry.teamId;
					regCompetition = competition;
				}

				break;
			}

			if (regCompetition == null)
				return false;

			TeamData teamData = CareerTeamDataManager.GetTeam(regTeamId);

			LanguageManager languageManager = LanguageManager.Instance;
			header = languageManager.GetTextValue(BuildHeaderKey(EType.TeamRelegated));
			body = string.Format(languageManager.GetTextValue(BuildBodyKey(EType.TeamRelegated)), teamData.name, regCompetition.CompetitionData.FormattedName);
			competitionId = regCompetition.CompetitionData.id;

			// Appends this competition id at the next index and then increments the stored count,
			// so ResetRegulationKeys can find every entry.
			PlayerPrefs.SetInt("weeksummary_regid_" + total, regCompetition.CompetitionData.id);
			PlayerPrefs.SetInt("weeksummary_numregulated", ++total);

			return true;
		}
		catch
		{
		}
		return false;
	}

	static bool GenerateBiggestUpset(int week, ref string header, ref string body, ref int competitionId)
	{
		EType type = EType.BiggestUpset;

		try
		{
			var data = new List<BiggestUpsetData>();
			// Two queries collect this week's decided matches and tag which side won. Drawn
			// matches appear in neither query.
			data.AddRange(DynamicDB.Query<BiggestUpsetData>(
				"SELECT homeTeamId, awayTeamId, competitionId, homeTeamScore, awayTeamScore, 1 as homeIsWinner FROM MatchUp WHERE weekNum = ? AND homeTeamScore > awayTeamScore", 
				new object[] { week }));

			data.AddRange(DynamicDB.Query<BiggestUpsetData>(
				"SELECT homeTeamId, awayTeamId, competitionId, homeTeamScore, awayTeamScore, 0 as homeIsWinner FROM MatchUp WHERE weekNum = ? AND homeTeamScore < awayTeamScore",
				new object[] { week }));

			if (data.Count > 0)
			{
				List<int> teamIds = new List<int>();
				foreach (var d in data)
				{
					teamIds.Add(d.homeTeamId);
					teamIds.Add(d.awayTeamId);
				}

				// Rates each team as the sum of ten attributes over players with a non-empty
				// startPosition, divided by 11. GROUP BY gives one row per team, so the dictionary
				// Add below meets each team id only once.
				SimpleDataTable team_data = StaticDB.QueryGeneric(
					string.Format("SELECT teamId, sum(speed + strength + technique + stamina + tackling + passing + shooting + heading + mentality + flair) / 11 as totalSkills FROM PlayerData WHERE length(startPosition) > 0 AND teamId IN ({0}) GROUP BY teamId;", string.Join(",", System.Array.ConvertAll<int, string>(teamIds.ToArray(), System.Convert.ToString))),
					new object[0]);

				Dictionary<int, int> averageTeamRatings = new Dictionary<int, int>();
				foreach (var row in team_data.rows)
				{
					int teamId = System.Convert.ToInt32(row.fields[0]);
					int avgSkill = System.Convert.ToInt32(row.fields[1]);
					averageTeamRatings.Add(teamId, avgSkill);
				}

				int biggestDifference = 0;
				int bigWinner = -1;
				int bigLoser = -1;
				int winnerScore = 0;
				int loserScore = 0;
				foreach (var d in data)
				{
					int avgHTRating;
					int avgATRating;
					// Matches where either team has no rating are skipped.
					if (averageTeamRatings.TryGetValue(d.homeTeamId, out avgHTRating) && averageTeamRatings.TryGetValue(d.awayTeamId, out avgATRating))
					{
						// A result where the higher-rated team won is not an upset, so only
						// matches won by the lower or equally rated side go on.
						if ((d.homeIsWinner && avgHTRating > avgATRating) || (!d.homeIsWinner && avgHTRating < avgATRating))
							continue;
						
						int winnerLoserDifference = Mathf.Abs(avgHTRating - avgATRating);
						// The rating gap must exceed 5, and only a strictly larger gap replaces
						// the current pick. For example, a home side rated 60 beating an away side
						// rated 70 gives a gap of 10 and qualifies.
						if (winnerLoserDifference > 5 && winnerLoserDifference > biggestDifference)
						{
							biggestDifference = winnerLoserDifference;

							bigWinner = d.homeIsWinner ? d.homeTeamId : d.awayTeamId;
							winnerScore = d.homeIsWinner ? d.homeTeamScore : d.awayTeamScore;

							bigLoser = d.homeIsWinner ? d.awayTeamId : d.homeTeamId;
							loserScore = d.homeIsWinner ? d.awayTeamScore : d.homeTeamScore;

							competitionId = d.competitionId;
						}
					}
				}
				if (bigWinner == -1)
					return false;

				TeamData winner = CareerTeamDataManager.GetTeam(bigWinner);
				TeamData loser = CareerTeamDataManager.GetTeam(bigLoser);
				CompetitionData competitionData = CareerDataManager.GetCompetition(competitionId);

				LanguageManager languageManager = LanguageManager.Instance;
				header = languageManager.GetTextValue(BuildHeaderKey(type));
				// Body format arguments are winner name, loser name, the score as "winner -
				// loser", and the competition name.
				body = string.Format(languageManager.GetTextValue(BuildBodyKey(type)), winner.name, loser.name,
					string.Format("{0} - {1}", winnerScore, loserScore), competitionData.FormattedName);
					
				// Marks this type as used so GetAvailableTypes skips it until all types have been
				// shown.
				PlayerPrefs.SetInt("weeksummary_" + type, 1);

				return true;
			}
		}
		catch (System.Exception)
		{
		}
		return false;
	}

	static bool GenerateBiggestWin(int week, ref string header, ref string body, ref int competitionId)
	{
		EType type = EType.BiggestWin;

		try
		{
			bool recordFound;
			// Picks the match with the largest absolute goal difference this week. diff > 0 leaves
			// out draws.
			MatchUp match = DynamicDB.QueryFirstRecord<MatchUp>(out recordFound,
				"SELECT abs(homeTeamScore - awayTeamScore) as diff, * FROM MatchUp WHERE weekNum=? AND diff > 0 ORDER BY diff DESC LIMIT 1",
				new object[] { week });

			if (recordFound && match != null)
			{
				LanguageManager languageManager = LanguageManager.Instance;
				// Despite the variable names, home holds the winning team and away holds the
				// losing team, in that order for the body text.
				TeamData home = CareerTeamDataManager.GetTeam(match.GetWinningTeam());
				TeamData away = CareerTeamDataManager.GetTeam(match.GetLosingTeam());
				CompetitionData competition = CareerDataManager.GetCompetition(match.competitionId);
				header = languageManager.GetTextValue(BuildHeaderKey(type));
				body = string.Format(languageManager.GetTextValue(BuildBodyKey(type)), home.name, away.name, match.GetWinningFirstScoreAsString(), competition.FormattedName);
				competitionId = competition.id;

				PlayerPrefs.SetInt("weeksummary_" + type, 1);

				return true;
			}
		}
		catch (System.Exception)
		{
		}
		return false;
	}

	static bool GenerateHighestScoringMatch(int week, ref string header, ref string body, ref int competitionId)
	{
		EType type = EType.HighestScoringMatch;

		try
		{
			bool recordFound;
			// The diff expression is max(score) minus min(score), which is the winning margin. The
			// query keeps matches where both sides scored and the margin is 1 to 3, then takes the
			// highest total, breaking ties by the smaller margin. For example, 4-3 (total 7,
			// margin 1) beats 5-2 (total 7, margin 3).
			MatchUp match = DynamicDB.QueryFirstRecord<MatchUp>(out recordFound,
				"SELECT abs(homeTeamScore + awayTeamScore) as totalScore, 0.5*((homeTeamScore+awayTeamScore)+abs(homeTeamScore-awayTeamScore)) - 0.5*((homeTeamScore+awayTeamScore)-abs(homeTeamScore-awayTeamScore)) as diff, * FROM MatchUp WHERE homeTeamScore > 0 AND awayTeamScore > 0 AND weekNum=? AND diff > 0 AND diff <= 3 ORDER BY totalScore DESC, diff ASC LIMIT 1",
				new object[] { week });

			if (recordFound && match != null)
			{
				LanguageManager languageManager = LanguageManager.Instance;
				TeamData home = CareerTeamDataManager.GetTeam(match.GetWinningTeam());
				TeamData away = CareerTeamDataManager.GetTeam(match.GetLosingTeam());
				CompetitionData competition = CareerDataManager.GetCompetition(match.competitionId);
				header = languageManager.GetTextValue(BuildHeaderKey(type));
				body = string.Format(languageManager.GetTextValue(BuildBodyKey(type)), home.name, away.name, match.GetWinningFirstScoreAsString(), competition.FormattedName);
				competitionId = competition.id;

				PlayerPrefs.SetInt("weeksummary_" + type, 1);

				return true;
			}
		}
		catch (System.Exception)
		{
		}
		return false;
	}

	static bool GenerateDerbyResult(int week, ref string header, ref string body, ref int competitionId)
	{
		EType type = EType.DerbyResult;

		int countryId = CareerManager.PlayerData.countryId;

		// Only matches from competitions in the player's country are considered, and derby pairs
		// are looked up for that same country.
		List<CompetitionData> possibleCompetitions = CareerDataManager.GetAllCompetitions(false, countryId, false, false);
		List<string> compIdList = new List<string>();
		foreach (var comp in possibleCompetitions)
			compIdList.Add(comp.id.ToString());

		// Get all the matchups for this week!
		List<MatchUp> matchups = DynamicDB.Query<MatchUp>(string.Format("SELECT * FROM MatchUp WHERE weekNum = {0} AND competitionId IN ({1})", week, string.Join(",", compIdList.ToArray())));

		// Get the list of derbies
		var derbyInfo = StaticDB.Query<DerbyData>("SELECT * FROM DerbyTeamInfo WHERE countryId=?", new object[] { countryId });

		// Filter matchups that doesn't involve derby teams from above list
		var derbyMatchups = matchups.FindAll(m => IsDerby(ref derbyInfo, m));

		if (derbyMatchups.Count > 0)
		{
			MatchUp match = derbyMatchups.RandomElement();
			competitionId = match.competitionId;

			TeamData home = CareerTeamDataManager.GetTeam(match.homeTeamId);
			TeamData away = CareerTeamDataManager.GetTeam(match.awayTeamId);
			CompetitionData competition = CareerDataManager.GetCompetition(competitionId);
			LanguageManager languageManager = LanguageManager.Instance;
			// The result word describes the home team's outcome, and any match that is neither a
			// win nor a loss for home counts as a draw.
			string teamResult = "drew";
			if (match.GetWinningTeam() == home.id)
				teamResult = "won";
			else if (match.GetLosingTeam() == home.id)
				teamResult = "lost";
			header = languageManager.GetTextValue(BuildHeaderKey(type));
			// Body format arguments are home name, result word, away name, the score as "home -
			// away", and the competition name.
			body = string.Format(languageManager.GetTextValue(BuildBodyKey(type)), home.name, teamResult, away.name, string.Format("{0} - {1}", match.homeTeamScore, match.awayTeamScore), competition.FormattedName);
			PlayerPrefs.SetInt("weeksummary_" + type, 1);
			return true;
		}

		return false;
	}

	static bool IsDerby(ref List<DerbyData> derbyInfo, MatchUp matchup)
	{
		var derby = derbyInfo.Find(d => (d.firstTeamId == matchup.homeTeamId && d.secondTeamId == matchup.awayTeamId) || (d.firstTeamId == matchup.awayTeamId && d.secondTeamId == matchup.homeTeamId));
		return derby != null;
	}

    #region Helper functions
	static List<EType> GetAvailableTypes()
    {
        var result = new List<EType>();
        foreach (EType kind in System.Enum.GetValues(typeof(EType)))
        {
            // These three types are never chosen at random. The first two are handled with
            // priority in Generate.
            if (kind == EType.None || kind == EType.WonCompetition || kind == EType.TeamRelegated)
                continue;
            if (!PlayerPrefs.HasKey("weeksummary_" + kind))
                result.Add(kind);
        }
        bool allUsed = (result.Count == 0);
        // Once every random type has been flagged, all flags are deleted and all four types are
        // offered again, so the rotation starts over.
        if (allUsed)
        {
            foreach (EType kind in System.Enum.GetValues(typeof(EType)))
            {
                if (kind == EType.None || kind == EType.WonCompetition || kind == EType.TeamRelegated)
                    continue;
                PlayerPrefs.DeleteKey("weeksummary_" + kind);
                result.Add(kind);
            }
        }
        return result;
    }

    static string BuildHeaderKey(EType type)
    {
		// The integer Random.Range excludes its upper bound, so the variant is 1 to 5, for example
		// "WeekSummary.BiggestWin.Header3". Header and body variants are picked independently.
		return string.Format("WeekSummary.{0}.Header{1}", type.ToString(), Random.Range(1, 6));
    }

    static string BuildBodyKey(EType type)
    {
        return string.Format("WeekSummary.{0}.Body{1}", type.ToString(), Random.Range(1, 6));
    }
    #endregion
}
