/*
 * Keeps running season totals for the player's team in a SummaryData row, including the longest
 * unbeaten run, and writes the row back after each change. The CareerPlayerData constructor starts
 * the counters at zero. UpdateWithGamePlayed folds one match in, reports it to the achievement
 * handler and saves the row, and UpdateTeamSkill overwrites the skill and saves. Properties marked
 * Ignore are computed, not stored.
 */
using SimpleSQL;
using UnityEngine;

public class SummaryData {
	[PrimaryKey, AutoIncrement]
	public int id { get; set; }

	// Is this archived?
	public bool isArchived { get; set; }

	// Identifier
	public int countryId { get; set; }
	public int seasonNumber { get; set; }
	public string teamName { get; set; }

	// General stats
	public int matchesPlayed { get; set; }
	public int matchesWon { get; set; }
	public int matchesDraw { get; set; }
	public int goalsFor { get; set; }
	public int goalsAgainst { get; set; }

	// Current run - undefeated length
	public bool lostLastMatch { get; set; }
	public int currentUndefeatedRunWins { get; set; }
	public int currentUndefeatedRunDraws { get; set; }
	public int undefeatedRunWins { get; set; }
	public int undefeatedRunDraws { get; set; }
	[Ignore]
	public int matchesLost {
		get {
			// Losses are derived, not stored, so they are right only while played is at least won
			// plus drawn.
			return matchesPlayed - matchesWon - matchesDraw;
		}
	}

	[Ignore]
	public int matchesWinPercentage {
		get {
			// Rounds up, so 2 wins from 3 (66.67) gives 67; with zero matches it returns 0 instead
			// of dividing by zero.
			return matchesPlayed > 0 ? Mathf.CeilToInt ((float)matchesWon / (float)matchesPlayed * 100f) : 0;
		}
	}

	[Ignore]
	public int undefeatedRunTotal {
		get {
			return undefeatedRunWins + undefeatedRunDraws;
		}
	}

	// Other stats
	public int totalSkill { get; set; }

	public SummaryData() {}

	/// <summary>
	/// goalsFor, goalsAgainst and totalSkill are not set here and keep the int default of 0.
	/// </summary>
	public SummaryData (CareerPlayerData playerData) {
		this.seasonNumber = playerData.seasonNumber;
		this.countryId = playerData.countryId;
		this.teamName = playerData.teamName;
		this.matchesPlayed = 0;
		this.matchesWon = 0;
		this.matchesDraw = 0;
		this.lostLastMatch = false;
		this.currentUndefeatedRunWins = 0;
		this.currentUndefeatedRunDraws = 0;
		this.undefeatedRunWins = 0;
		this.undefeatedRunDraws = 0;
	}

	public void UpdateWithGamePlayed (GameStatistics playerStats, GameStatistics opponentStats) {
		bool won = playerStats.Goals > opponentStats.Goals;
		bool draw = !won && playerStats.Goals == opponentStats.Goals;
		++matchesPlayed;
		matchesWon += won ? 1 : 0;
		matchesDraw += draw ? 1 : 0;
		goalsFor += playerStats.Goals;
		goalsAgainst += opponentStats.Goals;
		// A loss resets the current run, and a win or draw extends it.
		lostLastMatch = !won && !draw;
		if (!lostLastMatch) {
			currentUndefeatedRunWins += won ? 1 : 0;
			currentUndefeatedRunDraws += draw ? 1 : 0;
			// The record is replaced only when the current run is strictly longer: against a
			// record of 3 wins and 1 draw, a run reaching 4 keeps the old record and one reaching
			// 5 replaces it.
			if (currentUndefeatedRunWins + currentUndefeatedRunDraws > undefeatedRunTotal) {
				undefeatedRunWins = currentUndefeatedRunWins;
				undefeatedRunDraws = currentUndefeatedRunDraws;
			}
		} else {
			currentUndefeatedRunWins = 0;
			currentUndefeatedRunDraws = 0;
		}
		// Achievements see this summary already updated, and they run before the save, so a throw
		// here skips writing the row.
		AchievementHandler.RegisterMatchEnd (won, CareerManager.GetCurrentCompetition (), playerStats, opponentStats, this);
		AchievementHandler.RegisterTotalGoalsInSeason (goalsFor);
		// Update db
		DatabaseManager.Instance.UpdateObject (this);
	}

	public void UpdateTeamSkill (int skill) {
		totalSkill = skill;
		// A failed save is only warned about, and the new totalSkill stays in memory.
		try {
			DatabaseManager.Instance.UpdateObject (this);
		}catch {
			Debug.LogWarning ("Not updated install...");
		}
	}
}
