/*
 * Produces placeholder statistics for a match with a fixed outcome code, keeping references to the
 * player's side and the opponent's side in static fields. Code 1 gives the player's side one goal,
 * 2 gives each side one, and 3 gives the opponent one. Any other code logs an error and leaves
 * both sides goalless.
 */
using UnityEngine;

public static class GameOutcomeCreator
{
	public static GameStatistics LastOpponentStats;
	public static GameStatistics LastPlayerStats = null;

	public static void Get(bool playerIsHomeTeam, int outcome, out GameStatistics homeStats, out GameStatistics awayStats)
	{
		homeStats = new GameStatistics(false);
		awayStats = new GameStatistics(false);
		// These static fields point to the same objects returned through the out parameters.
		LastPlayerStats = playerIsHomeTeam ? homeStats : awayStats;
		LastOpponentStats = playerIsHomeTeam ? awayStats : homeStats;

		if (outcome == 1)
		{
		    if (playerIsHomeTeam) homeStats.RegisterGoal("Marlow", 2, false);
		    else awayStats.RegisterGoal("Marlow", 2, false);
		}
		else if (outcome == 2)
		{
			homeStats.RegisterGoal("Marlow", 2, false);
			awayStats.RegisterGoal("Marlow", 2, false);
		}
		else if (outcome == 3)
		{
			if (!playerIsHomeTeam) homeStats.RegisterGoal("Marlow", 2, false);
			else awayStats.RegisterGoal("Marlow", 2, false);
		}
		else
		{
			Debug.LogError("Unsupported!");
		}
	}
}
