// --match [HOME AWAY]: the quick match's taps (TeamSelectMenu's two teams, FormationMenu's start) with the player's
// team under AI control; the whole match is played, its result printed, then GameManager.EndGame goes back to the menu.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    public static partial class Program
    {
        // At most this many frames for a match. 90 minutes of running clock at the game's time scale (25) take 12,960
        // frames; with the intro, half time, the restarts and the goals (some 900 frames each: celebration, kick-off)
        // whole matches took 28,000 to 35,000.
        public const int MatchFrames = 200000;

        static partial void RunMatch(string homeTeam, string awayTeam)
        {
            if (!TeamManager.HasInstance)
            {
                SceneBuilders.CreateTeamManager();
            }
            TeamManager teams = TeamManager.Instance;
            Engine.RunUntil(() => teams.TeamInfos != null, 60);

            List<TeamData> infos = teams.TeamInfos;
            TeamData home = homeTeam == null ? infos[0] : infos.Find(t => t.name == homeTeam);
            TeamData away = awayTeam == null ? infos[1] : infos.Find(t => t.name == awayTeam);
            if (home == null || away == null)
            {
                Console.Error.WriteLine("Unknown team. Teams: " + string.Join(", ", infos.ConvertAll(t => t.name)));
                return;
            }

            GameManager game = StartMatch(home, away);
            Engine.RunUntil(() => game.State == GameManager.EGameState.GameOver && !game.GetSequenceOverseer.IsRunningAnySequence, MatchFrames);
            Console.Write(MatchResult(game));

            game.EndGame();
            Engine.RunUntil(() => !GameManager.HasInstance && Engine.LoadedSceneName == Scenes.MenuSceneName, 600);
        }

        // TeamSelectMenu's teams (the first the player's), FormationMenu's play: the match scene with the kick-off to come;
        // the player's team under AI control unless the user plays it (as the screens leave it).
        public static GameManager StartMatch(TeamData home, TeamData away, bool underAIControl = true)
        {
            TeamManager teams = TeamManager.Instance;
            teams.Setup(home.GetFullTeamData(), away.GetFullTeamData(), true);
            teams.PlayerTeamUnderAIControl = underAIControl;
            // FormationMenu's default 4-4-2, the line-ups set from the players' start positions as the menu sets them.
            teams.PrepareForGame(EFormationType.T442, true);
            LoadingScene.LoadLevel(Scenes.GameSceneName);
            Engine.RunUntil(() => GameManager.HasInstance, 600);
            return GameManager.Instance;
        }

        // The final score, the scorers and the statistics of both teams.
        public static string MatchResult(GameManager game)
        {
            TeamManager teams = TeamManager.Instance;
            bool homePlayer = teams.HomeTeam == teams.PlayerControlledTeam;
            GameStatistics home = homePlayer ? game.PlayerControlledTeamStatistics : game.OpponentControlledTeamStatistics;
            GameStatistics away = homePlayer ? game.OpponentControlledTeamStatistics : game.PlayerControlledTeamStatistics;
            string homeName = teams.HomeTeam.TeamName;
            string awayName = teams.AwayTeam.TeamName;

            System.Text.StringBuilder text = new System.Text.StringBuilder();
            text.AppendLine("Final score: " + homeName + " " + home.Goals + " - " + away.Goals + " " + awayName +
                (home.PenaltyGoals + away.PenaltyGoals > 0 ? " (penalties " + home.PenaltyGoals + " - " + away.PenaltyGoals + ")" : ""));
            foreach (GameStatisticGoalShooter goal in home.GoalShooters)
            {
                text.AppendLine("  " + goal.m_goalTime + "' " + goal.m_name + " (" + homeName + ")");
            }
            foreach (GameStatisticGoalShooter goal in away.GoalShooters)
            {
                text.AppendLine("  " + goal.m_goalTime + "' " + goal.m_name + " (" + awayName + ")");
            }
            text.AppendLine("Possession " + home.Possession + "% - " + away.Possession + "%");
            text.AppendLine("Shots " + home.Attempts + " - " + away.Attempts + ", on target " + home.OnTarget + " - " + away.OnTarget);
            text.AppendLine("Corners " + home.Corners + " - " + away.Corners + ", fouls " + home.FoulsConceded + " - " + away.FoulsConceded);
            text.AppendLine("Bookings " + home.Bookings + " - " + away.Bookings + ", sent off " + home.SendingsOff + " - " + away.SendingsOff);
            return text.ToString();
        }
    }
}
