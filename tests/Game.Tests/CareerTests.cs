/*
 * Runs a career end to end through CareerManager as the Host program drives it. Each test starts a
 * fresh career with StartCareer and then checks the state left by saving and reloading, a whole
 * season of skipped matches, match-end pay and experience, incidents, or a week summary. The
 * career is global, so StartCareer leaves any earlier career before resetting the game, and xUnit
 * calls Dispose after every test. League and Table pick leagues by rank out of GetCompetitions(1)
 * and list their teams in standings order.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CareerTests : System.IDisposable
    {
        // No career is left behind for the other tests.
        public void Dispose()
        {
            CareerManager.LeaveCareer();
        }

        // The menu scene as Host builds it and a new career started as Host's --career does.
        private static void StartCareer()
        {
            // The earlier career is left before TestGame.Reset runs, and only after both does Host
            // build the menu and start the new career.
            CareerManager.LeaveCareer();
            TestGame.Reset();
            Host.Program.Start(Application.persistentDataPath);
            Host.Program.StartNewCareer("Test Rovers");
        }

        private static Competition League(int leagueRank)
        {
            // Find gives null when no league has that rank.
            return CareerManager.GetCompetitions(1).Find(c => c is LeagueCompetition && c.CompetitionData.leagueRank == leagueRank);
        }

        private static List<int> Table(Competition league)
        {
            // Only the first team pool is read, giving team ids in the order GetSortedStandings
            // returns them.
            return league.TeamPools[0].Standings.GetSortedStandings().ConvertAll(e => e.teamId);
        }

        [Fact]
        public void NewCareerIsSavedLoadsFromItsSlotAndIsLeft()
        {
            StartCareer();
            // A new career is expected to start with six competitions, a player league of 14
            // fixtures whose current round has four match-ups, and 10000 money, and the team name
            // must already be saved to the database.
            Assert.Equal("English First Division", CareerManager.PlayerLeague.Name);
            Assert.Equal(6, CareerManager.GetCompetitions(1).Count);
            Assert.Equal(14, CareerManager.PlayerLeague.Fixtures.Count);
            Assert.Equal(4, CareerManager.GetCurrentRound().MatchUps.Count);
            Assert.Equal(10000, CareerManager.PlayerData.ManagerData.money);
            Assert.Equal("Test Rovers", DatabaseManager.Instance.LoadPlayerData().teamName);

            // The last loaded save names the file gamesave_<id>.bytes under persistentDataPath,
            // and that file must exist once the career is left.
            GameSaveInfo slot = DatabaseManager.Instance.GetLastLoadedGameSave();
            int firstWeek = CareerManager.CurrentRoundNum;
            CareerManager.LeaveCareer();
            Assert.False(CareerManager.InCareer);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "gamesave_" + slot.id + ".bytes")));

            // Loading that slot must bring back the team name, the competitions, the current week
            // and the money as they were before leaving.
            Assert.True(CareerManager.LoadCareer(slot));
            Assert.Equal("Test Rovers", CareerManager.PlayerTeamName);
            Assert.Equal(6, CareerManager.GetCompetitions(1).Count);
            Assert.Equal(14, CareerManager.PlayerLeague.Fixtures.Count);
            Assert.Equal(firstWeek, CareerManager.GetCurrentRound().weekNum);
            Assert.Equal(10000, CareerManager.PlayerData.ManagerData.money);
        }

        [Fact]
        public void SeasonPlaysOutPromotesAndRelegates()
        {
            StartCareer();
            // The incidents raised at the start are answered before any match is played; at this
            // point the current round's weekNum is below zero.
            Host.Program.AnswerIncidents();
            Assert.True(CareerManager.GetCurrentRound().weekNum < 0);

            // The first cup round and the final are kept by reference and inspected only after the
            // season is over.
            Fixtures cupRound = CareerManager.GetCompetitions(1).Find(c => c.Name == "English Cup").Fixtures.Values[0];
            Fixtures cupFinal = CareerManager.GetCompetitions(1).Find(c => c.Name == "English Cup Final").Fixtures.Values[0];
            List<int> upperTable = null;
            List<StandingsEntry> lowerTable = null;
            // Both tables are read at the start of each pass, so after the loop they are the ones
            // read in the last pass of season 1, before the season rolled over.
            while (CareerManager.PlayerData.seasonNumber == 1)
            {
                upperTable = Table(League(1));
                lowerTable = League(2).TeamPools[0].Standings.GetSortedStandings();
                Fixtures round = CareerManager.GetCurrentRound();
                // The asserts after the loop expect these skips to give the player all 14 league
                // wins and the cup final.
                CareerManager.SkipMatch(true, 1);
                CareerManager.NextRound();
                Host.Program.AnswerIncidents();
                Assert.True(round.roundOver);
            }

            Assert.True(cupRound.roundOver);
            Assert.Equal(8, cupRound.MatchUps.Count);
            Assert.All(cupRound.MatchUps, m => Assert.True(m.GetWinningTeam() > 0));
            Assert.True(cupFinal.roundOver);
            Assert.Single(cupFinal.MatchUps);
            Assert.Equal(CareerManager.PlayerTeamId, cupFinal.MatchUps[0].GetWinningTeam());
            // Every lower-league entry must have played 14, with points equal to wins times
            // PointsWin plus draws times PointsDraw.
            Assert.All(lowerTable, e => Assert.Equal(e.wins * GameGlobals.PointsWin + e.draws * GameGlobals.PointsDraw, e.points));
            Assert.All(lowerTable, e => Assert.Equal(14, e.played));
            Assert.Equal(14, lowerTable.Find(e => e.teamId == CareerManager.PlayerTeamId).wins);

            // The player was in the rank 2 league and is now in rank 1, and rank 2's new table
            // shares exactly one team with the old rank 1 table, while the player is no longer in
            // it.
            Assert.Equal(1, CareerManager.PlayerLeague.CompetitionData.leagueRank);
            Assert.Single(Table(League(2)).Intersect(upperTable));
            Assert.DoesNotContain(CareerManager.PlayerTeamId, Table(League(2)));
            Assert.Equal(14, League(2).Fixtures.Count);
        }

        [Fact]
        public void MatchEndPaysTheDivisionsEarningsLevelsUpAndCountsTheUnbeatenRun()
        {
            StartCareer();
            CareerPlayerData data = CareerManager.PlayerData;
            // A Finance coach is added first, and the expected money below includes
            // data.Accountant.MatchEarningsBoost.
            data.AddCoach(DatabaseManager.Instance.GetCoachShopItems().First(i => i.coachType == (int)Coach.ECoachType.Finance));
            int money = data.ManagerData.money;

            CareerManager.SkipMatch(true, 1);
            // Update is given the stats that the skipped match left in GameOutcomeCreator.
            CareerMatchEnd.Update(GameOutcomeCreator.LastPlayerStats, GameOutcomeCreator.LastOpponentStats);

            Competition league = CareerManager.GetCurrentCompetition();
            // Expected pay is matchEarnings plus winBonus, plus the rounded boost, plus a further
            // rounded 1% of that sum. For example, 100 + 50 = 150, a 0.1 boost adds 15 to make
            // 165, and 1% of 165 is 1.65, which rounds to 2, for 167.
            int earned = league.CurrencyEarnings.matchEarnings + league.CurrencyEarnings.winBonus;
            earned += Mathf.RoundToInt(earned * data.Accountant.MatchEarningsBoost);
            earned += Mathf.RoundToInt(earned * 0.01f);
            Assert.True(CareerMatchEnd.didWin);
            Assert.Equal(money + earned, data.ManagerData.money);
            DivisionExperienceEarnings exp = league.ExperienceEarnings;
            // The one win is expected to earn all three parts: match, clean-sheet and goal bonus
            // experience.
            Assert.Equal(exp.matchExp + exp.cleanSheetBonusExp + exp.goalBonusExp, data.ManagerData.experience);

            bool levelChanged;
            // Adding exactly the gap up to GetExperienceForLevel(2) must report a level change and
            // leave the level at 2.
            data.ManagerData.IncreaseExperience(ManagerData.GetExperienceForLevel(2) - data.ManagerData.experience, out levelChanged);
            Assert.True(levelChanged);
            Assert.Equal(2, data.ManagerData.level);

            // The unbeaten run: after the win a loss, then two draws: the longest run is the two draws.
            GameStatistics home, away;
            foreach (int outcome in new[] { 3, 2, 2 })
            {
                GameOutcomeCreator.Get(true, outcome, out home, out away);
                CareerMatchEnd.Update(GameOutcomeCreator.LastPlayerStats, GameOutcomeCreator.LastOpponentStats);
            }
            Assert.Equal(2, data.SummaryData.undefeatedRunTotal);
        }

        [Fact]
        public void IncidentsAreRaisedAnsweredAndComeWithTheirRounds()
        {
            StartCareer();
            Host.Program.AnswerIncidents();
            CareerPlayerData data = CareerManager.PlayerData;
            int competitionId = CareerManager.PlayerLeague.CompetitionData.id;

            // With the chance set to 100 and the cooldown to 0, the test expects an incident to be
            // queued at once, and not an info incident.
            GameSettings.Current.incidentChance = 100;
            GameSettings.Current.incidentCooldown = 0;
            CareerManager.GenerateInfoIncidents();
            Assert.True(CareerManager.HasIncidentQueued);
            Assert.False(CareerManager.GetNextIncident().IncidentData.IsInfoIncident);

            // Incident 1 answered No keeps the team name, while answered Yes renames the team to
            // Sponsored FC and pays 10000. Incident 11 answered POSITIVE then leaves money + 6000,
            // which is 4000 below the money + 10000 reached before.
            Incident rename = Incident.CreateIncident(1, competitionId);
            rename.GotResponse(IncidentData.EIncidentResponse.No);
            Assert.Equal("Test Rovers", CareerManager.PlayerTeamName);
            int money = data.ManagerData.money;
            Incident.CreateIncident(1, competitionId).GotResponse(IncidentData.EIncidentResponse.Yes);
            Assert.Equal("Sponsored FC", CareerManager.PlayerTeamName);
            Assert.Equal(money + 10000, data.ManagerData.money);
            Incident.CreateIncident(11, competitionId).GotResponse(IncidentData.EIncidentResponse.POSITIVE);
            Assert.Equal(money + 6000, data.ManagerData.money);

            // After a ManagerExpEvent trigger for this competition and one played round, the new
            // current round must carry an incident and a fixture-list incident must be queued.
            TriggerIncident.Create(IncidentData.EIncidentType.ManagerExpEvent, competitionId, 1);
            CareerManager.SkipMatch(true, 1);
            CareerManager.NextRound();
            Assert.True(CareerManager.GetCurrentRound().HasIncident);
            Assert.True(CareerManager.HasFixtureListIncidentQueued);
        }

        [Fact]
        public void WeekSummaryWritesTheHeadlinesOfAPlayedRound()
        {
            StartCareer();
            Host.Program.AnswerIncidents();
            string header = string.Empty, body = string.Empty;
            int competitionId = -1;
            bool written = false;
            // Rounds are played until Generate reports a summary, up to 16 tries. week is read
            // before NextRound moves the current round on, so each summary is asked for the round
            // just played.
            for (int i = 0; i < 16 && !written; i++)
            {
                int week = CareerManager.GetCurrentRound().weekNum;
                CareerManager.SkipMatch(true, 2);
                CareerManager.NextRound();
                written = WeekSummary.Generate(week, ref header, ref body, ref competitionId);
            }
            Assert.True(written);
            Assert.NotEmpty(header);
            Assert.NotEmpty(body);
            // competitionId comes back by ref and must name a competition that CareerDataManager
            // can find.
            Assert.NotNull(CareerDataManager.GetCompetition(competitionId));
        }
    }
}
