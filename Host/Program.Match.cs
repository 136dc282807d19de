// --match [HOME AWAY]: the quick match through its screens (the main menu's quick match, TeamSelectMenu's two teams and
// next, FormationMenu's play) with the player's team under AI control; the whole match is played, its result printed,
// then GameManager.EndGame goes back to the menu.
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
            // Made if the scene has none; the team list is then awaited for up to 60 frames.
            if (!TeamManager.HasInstance)
            {
                SceneBuilders.CreateTeamManager();
            }
            TeamManager teams = TeamManager.Instance;
            Engine.RunUntil(() => teams.TeamInfos != null, 60);

            List<TeamData> infos = teams.TeamInfos;
            // With no names given, the first two teams; an unknown name makes Find return null,
            // and the known teams are printed.
            TeamData home = homeTeam == null ? infos[0] : infos.Find(t => t.name == homeTeam);
            TeamData away = awayTeam == null ? infos[1] : infos.Find(t => t.name == awayTeam);
            if (home == null || away == null)
            {
                Console.Error.WriteLine("Unknown team. Teams: " + string.Join(", ", infos.ConvertAll(t => t.name)));
                return;
            }

            GameManager game = StartMatch(home, away);
            // GameOver alone is not the end: the sequences after it still run, so they are awaited
            // too, up to MatchFrames.
            Engine.RunUntil(() => game.State == GameManager.EGameState.GameOver && !game.GetSequenceOverseer.IsRunningAnySequence, MatchFrames);
            Console.Write(MatchResult(game));

            game.EndGame();
            // Waits until the match's GameManager is gone and the menu scene has loaded.
            Engine.RunUntil(() => !GameManager.HasInstance && Engine.LoadedSceneName == Scenes.MenuSceneName, 600);
        }

        // From the main menu, as a player taps: quick match, the two teams (the first the player's), next, then
        // FormationMenu's play (its default 4-4-2): the match scene with the kick-off to come; the player's team under AI
        // control unless the user plays it (as the screens leave it).
        public static GameManager StartMatch(TeamData home, TeamData away, bool underAIControl = true)
        {
            MenuHandler menus = MenuHandler.Instance;
            ShowMenu(menus.m_mainMenu);
            Tap(menus.m_mainMenu, "QuickMatchButton");
            TeamSelectMenu select = menus.m_teamSelectMenu;
            ShowMenu(select);
            // The screen picks the first two teams itself; each tap then picks the player's team or, next, the CPU's.
            SelectTeamButton homeButton = Array.Find(select.m_selectTeamButtons, b => b.TeamName == home.name);
            SelectTeamButton awayButton = Array.Find(select.m_selectTeamButtons, b => b.TeamName == away.name);
            // Waits until the screen has picked its first two teams itself.
            Engine.RunUntil(() => select.m_selectTeamButtons[1].IsSelected, 600);
            // At most 4 taps: home until it is the player's, then away until it is the CPU's.
            for (int i = 0; i < 4 && !(homeButton.IsSelected && homeButton.IsPlayer && awayButton.IsSelected && !awayButton.IsPlayer); i++)
            {
                Engine.Run(120);   // the teams shown
                (homeButton.IsSelected && homeButton.IsPlayer ? awayButton : homeButton).SendMessage("OnClick");
            }
            Engine.Run(120);
            // Set before next, as the screens leave it.
            TeamManager.Instance.PlayerTeamUnderAIControl = underAIControl;
            Tap(select, "NextButton");

            FormationMenu formation = menus.m_formationMenu;
            ShowMenu(formation);
            Engine.RunUntil(() => formation.m_playerFirstRow.PlayerInfo != null, 600);   // the line-up listed
            formation.m_playButton.SendMessage("OnClick");
            Engine.RunUntil(() => GameManager.HasInstance, 600);
            return GameManager.Instance;
        }

        // A tap on a screen's button.
        public static void Tap(Component screen, string button)
        {
            // Found by child path; a missing button makes this throw.
            screen.transform.Find(button).gameObject.SendMessage("OnClick");
        }

        // Frames until the menu is shown; false if it isn't.
        public static bool ShowMenu(Menu menu)
        {
            // Up to 600 frames.
            return Engine.RunUntil(() => MenuHandler.Instance.CurrentMenu == menu && !MenuHandler.Instance.IsChangingMenu, 600);
        }

        // The final score, the scorers and the statistics of both teams.
        public static string MatchResult(GameManager game)
        {
            TeamManager teams = TeamManager.Instance;
            // Statistics are kept by controller, so they are mapped to home and away here.
            bool homePlayer = teams.HomeTeam == teams.PlayerControlledTeam;
            GameStatistics home = homePlayer ? game.PlayerControlledTeamStatistics : game.OpponentControlledTeamStatistics;
            GameStatistics away = homePlayer ? game.OpponentControlledTeamStatistics : game.PlayerControlledTeamStatistics;
            string homeName = teams.HomeTeam.TeamName;
            string awayName = teams.AwayTeam.TeamName;

            System.Text.StringBuilder text = new System.Text.StringBuilder();
            // Penalties are shown only when any were scored.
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
