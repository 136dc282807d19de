// --career TEAM --rounds N: a new career started on the new-career screen with the team's name typed and the other
// settings as the screen sets them up, then N rounds played through the career hub's buttons as a player taps them:
// the match simulated (a cup match won, a league match's outcome at random), each popup answered with its default
// (yes, ok or next).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
    public static partial class Program
    {
        // The hub's simulation buttons: a win, a draw, a defeat.
        private static readonly string[] s_simulateButtons = { "SimulateWinButton", "SimulateDrawButton", "SimulateLoseButton" };

        static partial void RunCareer(string teamName, int rounds)
        {
            // Incidents left over after the rounds are only listed, not answered.
            StartNewCareer(teamName);
            List<Incident> raised = new List<Incident>();
            for (int i = 0; i < rounds; i++)
            {
                PlayRound(raised);
            }
            raised.AddRange(PendingIncidents());
            PrintCareer(raised);
        }

        // From the main menu: career (with a saved career, the new-career screen beside it, as its menus lead there), the
        // team's name typed, start; the hub shown.
        public static void StartNewCareer(string teamName)
        {
            MenuHandler menus = MenuHandler.Instance;
            ShowMenu(menus.m_mainMenu);
            // Without a last save the career button leads to the new-career screen; with one,
            // GotoCareerMenuNew goes there directly.
            if (DatabaseManager.Instance.GetLastLoadedGameSave() == null)
            {
                Tap(menus.m_mainMenu, "CareerButton");
            }
            else
            {
                menus.GotoCareerMenuNew();
            }
            ShowMenu(menus.m_careerMenuNew);
            // Set directly, as typing into the input would set it.
            menus.m_careerMenuNew.m_careerSettings.m_teamNameLabel.text = teamName;   // as its input sets it
            Tap(menus.m_careerMenuNew, "StartButton");
            ShowMenu(menus.m_careerMenu);
            Engine.RunSeconds(1f);   // the loading screen hides
        }

        // The hub's simulate button until the round is over: the news it shows first, then the week's results, answered.
        public static void PlayRound(List<Incident> raised)
        {
            MenuHandler menus = MenuHandler.Instance;
            // The round is over once CompleteFixtures grows; at most 10 taps are tried.
            int played = CareerManager.CompleteFixtures.Count;
            for (int i = 0; i < 10 && CareerManager.CompleteFixtures.Count == played; i++)
            {
                raised.AddRange(AnswerIncidents());
                if (menus.CurrentMenu == menus.m_careerFormationMenu)
                {
                    menus.m_careerFormationMenu.m_backButton.SendMessage("OnClick");   // an incident led to the squad
                }
                ShowMenu(menus.m_careerMenu);
                MatchUp playerMatch = CareerManager.GetPlayerMatch();
                bool isCup = CareerDataManager.GetCompetition(playerMatch.competitionId).competitionTypeId == CompetitionDefines.ECompetitionType.Cup;
                // Random.Range(0, 3) gives 0, 1 or 2, so any of the three outcomes.
                Tap(menus.m_careerMenu, s_simulateButtons[isCup ? 0 : UnityEngine.Random.Range(0, 3)]);
            }
            raised.AddRange(AnswerIncidents());
        }

        // The popups the hub shows, answered as a player taps them: each incident's ok (or yes), the week's results'
        // next; the incidents shown.
        public static List<Incident> AnswerIncidents()
        {
            List<Incident> answered = new List<Incident>();
            // m_incident is private, so it is read by reflection; a popup showing no incident
            // counts as none.
            FieldInfo shown = typeof(UIIncidentPopup).GetField("m_incident", BindingFlags.Instance | BindingFlags.NonPublic);
            // At most 1000 frames.
            for (int i = 0; i < 1000; i++)
            {
                Engine.Step();
                UIIncidentPopup popup = UnityEngine.Object.FindObjectOfType<UIIncidentPopup>();
                UIWeeklyStandings results = UnityEngine.Object.FindObjectOfType<UIWeeklyStandings>();
                if (popup != null && shown.GetValue(popup) != null)
                {
                    // Ok when it is shown, otherwise yes.
                    answered.Add((Incident)shown.GetValue(popup));
                    (popup.m_okButton.activeSelf ? popup.m_okButton : popup.m_yesButton).SendMessage("OnClick");
                }
                else if (results != null)
                {
                    results.m_nextButton.SendMessage("OnClick");
                }
                else if (popup == null && !MenuHandler.Instance.IsChangingMenu)
                {
                    // Only done when no popup is left and no menu is changing; a popup with no
                    // incident keeps the loop waiting.
                    break;
                }
            }
            return answered;
        }

        private static List<Incident> PendingIncidents()
        {
            List<Incident> pending = new List<Incident>();
            // Taken until GetNextIncident gives null.
            for (Incident incident = CareerManager.GetNextIncident(); incident != null; incident = CareerManager.GetNextIncident())
            {
                pending.Add(incident);
            }
            return pending;
        }

        private static void PrintCareer(List<Incident> raised)
        {
            LeagueCompetition league = CareerManager.PlayerLeague;
            CareerPlayerData data = CareerManager.PlayerData;
            Console.WriteLine();
            Console.WriteLine(league.Name + ", season " + data.seasonNumber + ", " + CareerManager.CompleteFixtures.Count + " rounds played");
            Console.WriteLine(string.Format("{0,-3} {1,-26} {2,3} {3,3} {4,3} {5,3} {6,7} {7,4}", "#", "Team", "P", "W", "D", "L", "Goals", "Pts"));
            int place = 1;
            // Only the first pool's standings are printed.
            foreach (StandingsEntry entry in league.TeamPools[0].Standings.GetSortedStandings())
            {
                string name = CareerTeamDataManager.GetTeam(entry.teamId).name;
                Console.WriteLine(string.Format("{0,-3} {1,-26} {2,3} {3,3} {4,3} {5,3} {6,7} {7,4}", place++, name, entry.played, entry.wins, entry.draws, entry.losses,
                                                entry.goalsFor + "-" + entry.goalsAgainst, entry.points));
            }
            Console.WriteLine("Manager " + data.name + ": money " + data.ManagerData.money + ", level " + data.ManagerData.level + " (" + data.ManagerData.experience + " exp)");
            Console.WriteLine("Incidents raised: " + raised.Count);
            foreach (Incident incident in raised)
            {
                string header = incident.IncidentData.GetHeaderText();
                Console.WriteLine("  " + incident.IncidentData.incidentType + (string.IsNullOrEmpty(header) ? string.Empty : ": " + header));
            }
        }
    }
}
