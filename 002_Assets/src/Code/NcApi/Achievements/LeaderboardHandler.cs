/*
 * Submits a season goal total to one leaderboard through Unity's Social API and passes the outcome
 * to an optional callback.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class LeaderboardHandler
{
    public static void RegisterSeasonMostGoals(long goals, Action<bool> onDone = null)
    {
        // Without an authenticated user nothing is sent and onDone gets false at once.
        if (!Social.localUser.authenticated) {
            Debug.LogWarning ("Social user hasn't been authed yet!");
            if (onDone != null) {
                onDone(false);
            }
            return;
        }

        string id = string.Empty;

        id = "YOUR_LEADERBOARD_ID_SEASON_MOST_GOALS";

        // onDone gets the platform's success flag when the asynchronous report finishes.
        Social.ReportScore(goals, id, success => {
            if (!success) {
                Debug.LogError ("Failed to report most goals!");
            }

            if (onDone != null) {
                onDone(success);
            }
        });
    }
}
