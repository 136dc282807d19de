// --career TEAM --rounds N: a new career started as CareerMenuNew does with the defaults a player leaves untouched,
// then N rounds played as the career menu's next button does, the player's match simulated as
// CareerMenu.SimulateSeasonMatch does; incidents are answered with their default (yes, or ok).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    public static partial class Program
    {
        static partial void RunCareer(string teamName, int rounds)
        {
            Engine.Step();
            StartNewCareer(teamName);
            List<Incident> raised = new List<Incident>();
            for (int i = 0; i < rounds; i++)
            {
                PlayRound(raised);
            }
            raised.AddRange(PendingIncidents());
            PrintCareer(raised);
        }

        // CareerMenuNew.GenerateNewCareer with the new-career screen untouched: the first country, its lowest division,
        // the default name, avatar and colours; the new career gets a save slot of its own.
        public static void StartNewCareer(string teamName)
        {
            if (GameSettings.Current == null)
            {
                new GameObject("GameSettings").AddComponent<GameSettings>().LoadSettings(ok => { });
            }

            GameSaveInfo lastLoadedGameSave = DatabaseManager.Instance.GetLastLoadedGameSave();
            if (lastLoadedGameSave != null)
            {
                DatabaseManager.Instance.SaveGameSaveDB(lastLoadedGameSave, false);
            }

            CountryData country = DatabaseManager.Instance.GetAllCountries()[0];
            CareerManager.NewCareer("Mr. Pixel", teamName, "manager_male_large", false, country, new UINewCareerSettings.ColorChoices(), -1);

            GameSaveInfo saveInfo = new GameSaveInfo() { teamName = teamName, year = 1, week = 0, competitionName = CareerManager.PlayerLeague.ShortName };
            DatabaseManager.Instance.AddGameSave(saveInfo);
            DatabaseManager.Instance.MarkGameSaveAsLastLoaded(saveInfo);
        }

        // The next button: the news first (answered with its default), then the player's match simulated
        // (a cup match is won, a league match has a random outcome), the match end, injuries and the next round.
        public static void PlayRound(List<Incident> raised)
        {
            CareerManager.GenerateInfoIncidents();
            raised.AddRange(AnswerIncidents());

            MatchUp playerMatch = CareerManager.GetPlayerMatch();
            bool isCup = CareerDataManager.GetCompetition(playerMatch.competitionId).competitionTypeId == CompetitionDefines.ECompetitionType.Cup;
            CareerManager.SkipMatch(true, isCup ? 1 : UnityEngine.Random.Range(1, 4));
            CareerMatchEnd.Update(GameOutcomeCreator.LastPlayerStats, GameOutcomeCreator.LastOpponentStats);
            CareerManager.RollForInjuries(true);
            CareerManager.NextRound();
        }

        // As CareerMenu's simulation resolves them: each incident set up and accepted.
        public static List<Incident> AnswerIncidents()
        {
            List<Incident> answered = new List<Incident>();
            Incident incident = CareerManager.GetNextIncident();
            while (incident != null)
            {
                incident.Setup();
                incident.GotResponse(incident.IncidentData.yesNoPrompt ? IncidentData.EIncidentResponse.YES : IncidentData.EIncidentResponse.POSITIVE);
                answered.Add(incident);
                incident = CareerManager.GetNextIncident();
            }
            return answered;
        }

        private static List<Incident> PendingIncidents()
        {
            List<Incident> pending = new List<Incident>();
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
