/*
 * Stores one row per finished player-team match, holding home or away, both scores and the
 * opponent id, and queries the best non-loss and the heaviest loss. The MatchUp overload turns a
 * completed match into the player's view and hands it to the field-level Register, which inserts
 * the row and creates the table the first time it is missing.
 */
using SimpleSQL;
using UnityEngine;

public class MatchSummaryData {
	[PrimaryKey, AutoIncrement]
	public int id { get; set; }

	public bool isHomeTeam { get; set; }

	public int score { get; set; }

	public int opponentTeamId {get; set;}

	public int opponentScore { get; set; }

	public  MatchSummaryData () {
	}

	public static void Register (bool isHome, int playerScore, int opponentId, int opScore, bool createDBIfMissing=true) {
		try {
			MatchSummaryData data = new MatchSummaryData {
				isHomeTeam = isHome,
				score = playerScore,
				opponentTeamId = opponentId,
				opponentScore = opScore
			};
			DatabaseManager.Instance.InsertObject(data);
		} catch (System.Exception e) {
			// On a "no such table" error it creates the table and retries once with
			// createDBIfMissing false, so a second failure is logged instead of recursing again.
			if (createDBIfMissing && e.Message.Contains("no such table")) {
				DatabaseManager.Instance.m_dynamicDatabase.CreateTable<MatchSummaryData>();
				Register(isHome, playerScore, opponentId, opScore, false);
			} else {
				Debug.LogError ("Failed to load or create record data! Error: "+e);
			}
		}
	}

	public static void Register (MatchUp completedMatchup) {
		// Matches where neither side is the player's team are rejected.
		if (completedMatchup.homeTeamId != CareerManager.PlayerTeamId && completedMatchup.awayTeamId != CareerManager.PlayerTeamId) {
			Debug.LogError ("Can only register player team results!");
			return;
		}
		// Example: the player plays at home and wins 2-1, giving score 2, the away team as
		// opponent, and opponentScore 1.
		bool isHome = completedMatchup.homeTeamId == CareerManager.PlayerTeamId;
		Register (isHome, isHome ? completedMatchup.homeTeamScore : completedMatchup.awayTeamScore, 
			isHome ? completedMatchup.awayTeamId : completedMatchup.homeTeamId,
			isHome ? completedMatchup.awayTeamScore : completedMatchup.homeTeamScore);
	}

	/// <summary>
	/// Picks the highest player score among wins and draws, and returns null if the query throws.
	/// </summary>
	public static MatchSummaryData GetBestResult () {
		try {
			bool exists;
			return DatabaseManager.Instance.m_dynamicDatabase.QueryFirstRecord <MatchSummaryData>
				(out exists, "SELECT * FROM MatchSummaryData WHERE score >= opponentScore ORDER BY score DESC LIMIT 1");
		} catch {
			return null;
		}
	}

	/// <summary>
	/// Picks the loss in which the opponent scored most; ties have no further order.
	/// </summary>
	public static MatchSummaryData GetWorstResult () {
		try {
			bool exists;
			return DatabaseManager.Instance.m_dynamicDatabase.QueryFirstRecord <MatchSummaryData>
				(out exists, "SELECT * FROM MatchSummaryData WHERE score < opponentScore ORDER BY opponentScore DESC LIMIT 1");
		} catch {
			return null;
		}
	}
}
