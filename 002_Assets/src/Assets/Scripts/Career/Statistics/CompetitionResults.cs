/*
 * Records where the player's team finished in a competition as rows in the CompetitionResults
 * table, and reads those rows back. CreateResult builds one row from a Competition, the last
 * loaded game save and the current career data, then inserts it. Each of the three queries returns
 * only rows flagged visible to the user.
 */
using System.Collections.Generic;
using SimpleSQL;
using UnityEngine;

public class CompetitionResults {
	[PrimaryKey, AutoIncrement]
	public int id { get; set; }
	public int competitionId{ get; set; }
	public int countryId { get; set; }
	public int position { get; set; }
	public int numTeams { get; set; }
	public bool isVisibleToUser { get; set; }
	public int seasonNumber{ get; set; }

	public CompetitionResults () {}

	/// <summary>
	/// Returns false without inserting when no game save is loaded. It also returns false when any
	/// step throws; the exception is logged, not rethrown.
	/// </summary>
	public static bool CreateResult (Competition competition) {
		try {
			GameSaveInfo saveData = DatabaseManager.Instance.GetLastLoadedGameSave ();
			if (saveData == null) {
				Debug.LogError ("Can't create result without game save info!");
				return false;
			}

				CompetitionResults results = new CompetitionResults {
					competitionId = competition.CompetitionData.id,
					countryId = competition.CompetitionData.countryId,
					position = competition.CompetitionType == CompetitionDefines.ECompetitionType.League ? competition.GetTeamLeagueRank (CareerManager.PlayerTeamId) : 1,
					numTeams = competition.GetNoOfTeamsInRound (),
					isVisibleToUser = competition.CompetitionData.isVisibleToUser,
					seasonNumber = CareerManager.PlayerData.seasonNumber
				};

				DatabaseManager.Instance.InsertObject (results);
				return true;
		} catch (System.Exception ex) {
			Debug.LogException (ex);
		}
		return false;
	}

	/// <summary>
	/// Builds one "?" placeholder per id so the ids go in as query parameters; three ids give "IN
	/// (?,?,?)".
	/// </summary>
	public static List<CompetitionResults> GetBestCompetitionResults(string[] competitionIds) {
		string[] placeholders = new string[competitionIds.Length];
		object[] args = new object[competitionIds.Length];
		for (int i = 0; i < competitionIds.Length; i++) {
			placeholders[i] = "?";
			args[i] = competitionIds[i];
		}
		// SQLite takes the bare columns of a MIN aggregate from the row holding the lowest
		// position, so each returned row is the best result for its competition.
		return DatabaseManager.Instance.m_dynamicDatabase.Query<CompetitionResults>(
			string.Format("SELECT *, MIN(position) AS bestPosition FROM CompetitionResults WHERE isVisibleToUser=1 AND competitionId IN ({0}) GROUP BY competitionId ORDER BY position ASC", string.Join(",", placeholders)), args);
	}

	public static List<CompetitionResults> GetAllCompetitionResults() {
		return DatabaseManager.Instance.m_dynamicDatabase.Query<CompetitionResults>("SELECT * FROM CompetitionResults WHERE isVisibleToUser=1");
	}

	public static List<CompetitionResults> GetCompetitionResults(int seasonNumber, int countryId) {
		// Rows stored with countryId 0 match whatever country is asked for.
		return DatabaseManager.Instance.m_dynamicDatabase.Query<CompetitionResults>("SELECT * FROM CompetitionResults WHERE isVisibleToUser=1 AND seasonNumber=? AND (countryId=? OR countryId=0)", seasonNumber, countryId);
	}
}
