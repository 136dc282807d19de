using SimpleSQL;
using UnityEngine;

/** @class MatchUp
 *	@brief Defines a match between two teams of a Competition
 */
public class MatchUp
{
	/// <summary>
	/// Tells which side the player's team is on, if either.
	/// </summary>
	public enum EMatchUpType
		{
		AIMatch,
		HomeTeamPC,
		AwayTeamPC
	}

	private TeamData m_homeTeam;
	private TeamData m_awayTeam;

	/// <summary>
	/// Leaves every field at its default, so matchUpType is AIMatch until it is set.
	/// </summary>
	public MatchUp()
	{
	}

	/// <summary>
	/// The type is fixed here by comparing with the player team id; if both ids match it, home
	/// wins.
	/// </summary>
	public MatchUp(int weekNum, int competitionId, int homeTeamId, int awayTeamId, int homeTeamScore = 0, int awayTeamScore = 0, int homeTeamPenaltyScore = 0,
		int awayTeamPenaltyScore = 0)
	{
		this.competitionId = competitionId;
		this.weekNum = weekNum;

		this.homeTeamId = homeTeamId;
		this.awayTeamId = awayTeamId;

		this.homeTeamScore = homeTeamScore;
		this.awayTeamScore = awayTeamScore;

		this.homeTeamPenaltyScore = homeTeamPenaltyScore;
		this.awayTeamPenaltyScore = awayTeamPenaltyScore;

		if (homeTeamId == CareerManager.PlayerTeamId) {
			matchUpType = EMatchUpType.HomeTeamPC;
		} else if (awayTeamId == CareerManager.PlayerTeamId) {
			matchUpType = EMatchUpType.AwayTeamPC;
		} else {
			matchUpType = EMatchUpType.AIMatch;
		}
	}

//////////////////////////////////////////////////////////////////////////
// Database Columns

	[PrimaryKey]
	[AutoIncrement]
	public int matchId { get; set; }

	[Indexed]
	public int weekNum { get; set; }

	public int competitionId { get; set; }

	public int homeTeamId { get; set; }
	public int awayTeamId { get; set; }

	public int homeTeamScore { get; set; }
	public int awayTeamScore { get; set; }

	public int homeTeamPenaltyScore { get; set; }
	public int awayTeamPenaltyScore { get; set; }

	/// <summary>
	/// Stored with the row, so it reflects the player team when the match was created, not when it
	/// is loaded.
	/// </summary>
	public EMatchUpType matchUpType { get; set; }

//////////////////////////////////////////////////////////////////////////
// Access Methods

	/** @brief get the home team of the match
	 * returns the teamdata of the home team
	 */
	[Ignore]
	public TeamData HomeTeam
	{
		get {
			// Looked up once and cached; a later change to homeTeamId is not picked up.
			if (m_homeTeam == null) {
				m_homeTeam = GetTeamData(homeTeamId);
			}
			return m_homeTeam;
		}
	}

	/** @brief get the away team of the match
   * returns the teamdata of the away team
   */
	[Ignore]
	public TeamData AwayTeam
	{
		get {
			// Looked up once and cached; a later change to awayTeamId is not picked up.
			if (m_awayTeam == null) {
				m_awayTeam = GetTeamData(awayTeamId);
			}
			return m_awayTeam;
		}
	}

	/** @brief Checks if the match is supposed to be played by AI.
	 * @returns bool true if this is an AI match, false otherwise
	 */
	[Ignore]
	public bool IsAIMatch
	{
		get { return matchUpType == EMatchUpType.AIMatch; }
	}


	/** @brief Checks if this matchup has a bye team.
	* @returns bool true if in this matchup eiter team is bye team, false otherwise.
	*/
	[Ignore]
	public bool IsBye
	{
		// Team id 0 marks a bye slot.
		get { return (homeTeamId == 0 || awayTeamId == 0); }
	}

	/** @brief Gets the type of the match
   * returns the thype of match: AIMatch, PCHome, PCAway
   */
	[Ignore]
	public EMatchUpType MatchUpType
	{
		get { return matchUpType; }
	}

	/** @brief Checks which team won the match
	 * @returns int the id of the winning team. Returns -1 in case of a draw.
	 * First compares its score, if no winner could be determined compares the penalty scores
	 */
	public int GetWinningTeam()
	{
		// A bye is won by the team that is not a bye. Two byes log an error and return 0, not -1.
		if (IsBye) {
			if (homeTeamId == 0 && awayTeamId == 0) {
				Debug.LogError("CAN NOT HAVE TWO BYE!");
				return 0;
			}
			return homeTeamId > 0 ? homeTeamId : awayTeamId;
		}

		// Goals decide first and penalties only break a level score, e.g. 1-1 with penalties 4-3
		// is a home win.
		if (homeTeamScore > awayTeamScore)
			return homeTeamId;
		if (awayTeamScore > homeTeamScore)
			return awayTeamId;

		if (homeTeamPenaltyScore > awayTeamPenaltyScore)
			return homeTeamId;
		if (awayTeamPenaltyScore > homeTeamPenaltyScore)
			return awayTeamId;

		return -1;
	}

	/** @brief Checks which team lost the match
    * @returns int the id of the losing team. Returns -1 in case of a draw.
    * First compares its score, if no loser could be determined compares the penalty scores
    */
	public int GetLosingTeam()
	{
		// Byes are not treated specially here, so a 0-0 bye returns -1.
		if (homeTeamScore < awayTeamScore)
			return homeTeamId;
		if (awayTeamScore < homeTeamScore)
			return awayTeamId;

		if (homeTeamPenaltyScore < awayTeamPenaltyScore)
			return homeTeamId;
		if (awayTeamPenaltyScore < homeTeamPenaltyScore)
			return awayTeamId;

		return -1;
	}

	/**
	 * Gets the score for the team specified by ID.
	 * @param teamId The ID of the team to check
	 * @return The amount of goals scored by the team
	 */
	public int GetScore(int teamId)
	{
		// Any id other than the home id gets the away score, including ids not in this match.
		if (homeTeamId == teamId)
			return homeTeamScore;

		return awayTeamScore;
	}

	/// <summary>
	/// Sets one side only, so each team needs its own call.
	/// </summary>
	public void SetResult(bool homeTeam, int score, int penaltyScore)
	{
		if (homeTeam) {
			homeTeamScore = score;
			homeTeamPenaltyScore = penaltyScore;
		} else {
			awayTeamScore = score;
			awayTeamPenaltyScore = penaltyScore;
		}
	}

	/** @brief Formats the score of the match into a string: "homeTeamScore - awayTeamScore"
	 * @returns string the score in string format
	 */
	public string GetScoreOnlyAsString()
	{
		// Always home first, e.g. "2 - 1".
		return string.Format("{0} - {1}", homeTeamScore, awayTeamScore);
	}

	public string GetWinningFirstScoreAsString()
	{
		// Puts the winner's goals first, e.g. an away 1-3 win reads "3 - 1". A win on penalties
		// with level goals reads e.g. "2 - 2".
		int winningTeam = GetWinningTeam();
		// A draw has no winner, so "N/A" is returned.
		if (winningTeam == -1) {
			UnityEngine.Debug.LogError("Can't get winning score setup without winning team!");
			return "N/A";
		}

		if (winningTeam == homeTeamId)
			return string.Format("{0} - {1}", homeTeamScore, awayTeamScore);
		else
			return string.Format("{0} - {1}", awayTeamScore, homeTeamScore);
	}

	// Return result in form of string.
	public string GetResultAsString()
	{
		// Example: "Home 2 - 1 Away".
		return string.Format("{0} {1} - {2} {3}", HomeTeam.name, homeTeamScore, awayTeamScore, AwayTeam.name);
	}

	/** @brief Gets the representative string of this match that represents the two teams participating
	 * @returns string representing the home team of this match VS the away team of this match,
	 * in which the two team's names are shown
	 */
	public override string ToString()
	{
		return HomeTeam.name + " vs " + AwayTeam.name;
	}

	public void Save()
	{
		DatabaseManager.Instance.UpdateObject(this);
	}

	/** @brief Gets the data of the team specified by ID
	  * @param teamId int corresponding to the ID of the team.
	  * @returns TeamData the player's team if the ID is the player's, otherwise the career team data.
	  **/
	TeamData GetTeamData(int teamId)
	{
		if (teamId == CareerManager.PlayerTeamId)
			return CareerManager.PlayerData.Team;
		else
			return CareerTeamDataManager.GetTeam(teamId);
	}
}
