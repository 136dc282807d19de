/*
 * Checks that DatabaseManager, as the menu scene boots it, reads its static data and writes and
 * reads back save data. Each test calls Boot first, so it gets a freshly reset game and the live
 * DatabaseManager.Instance. Most checks go through the manager's own methods. Some tests also run
 * raw SQL on m_dynamicDatabase, either to change a table's schema or to list its columns. Steps
 * inside a test depend on order: values are written, the save database is switched or backed up,
 * and only then read back.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DatabaseTests
    {
        // The menu scene as Host builds it, with its DatabaseManager started.
        private static DatabaseManager Boot()
        {
            // Reset comes before BuildMenus, so saves or instances left by an earlier test can't
            // change the counts asserted here.
            TestGame.Reset();
            Host.SceneBuilders.BuildMenus();
            Engine.Step();
            return DatabaseManager.Instance;
        }

        private static List<string> Columns(DatabaseManager db, string table)
        {
            List<string> columns = new List<string>();
            foreach (SimpleSQL.SimpleDataRow row in db.m_dynamicDatabase.QueryGeneric("PRAGMA table_info(" + table + ")").rows)
            {
                columns.Add(row[1].ToString());
            }
            return columns;
        }

        [Fact]
        public void StaticDataLoads()
        {
            DatabaseManager db = Boot();

            // The static data is expected to hold two leagues for country 1 and eight teams in its
            // top league. Each team has 18 players: 11 starters and 7 substitutes, with one
            // starter being a goalkeeper by both start and best position.
            List<CompetitionData> leagues = db.GetAllLeaguesOfCountry(1);
            Assert.Equal(2, leagues.Count);
            List<TeamData> teams = db.GetTeamsByLeagueRank(1, 1);
            Assert.Equal(8, teams.Count);
            FullTeamData team = db.GetFullTeamData(teams[0].id);
            Assert.Equal(18, team.Players.Count);
            Assert.Equal(11, team.Players.FindAll(p => p.StartPosition != EFormationPosition.Substitute).Count);
            Assert.Contains(team.Players, p => p.StartPosition == EFormationPosition.GK && p.BestPosition == EFormationPosition.GK);
            // The team's default formation must be in the formation table, and every formation has
            // 11 pitch indices. The goalkeeper index lists GK first.
            FormationData formation = db.GetFormationData().Find(f => f.FormationType == team.defaultFormation);
            Assert.Equal(EFormationPosition.GK, formation.Indices[(int)EPitchIndex.GoalKeeper].positions[0]);
            Assert.All(db.GetFormationData(), f => Assert.Equal(11, f.Indices.Count));

            // With two leagues, the lowest competition of country 1 is the one that promotes into
            // the rank 1 league. Its chain holds exactly that one competition.
            CompetitionData second = db.GetLowestCompetition(1);
            Assert.Contains(db.GetPromotionsFromCompetition(second.id), p => p.promoteToCompId == leagues.Find(l => l.leagueRank == 1).id);
            Assert.Equal(new[] { "English Premier Division" }, db.GetChainedCompetitions(second).ConvertAll(c => c.name).ToArray());
            Assert.Equal(CompetitionDefines.ECompetitionType.Preseason, db.GetPreseasonCompetition().competitionTypeId);

            GameObject settings = new GameObject("Settings");
            bool gameSettingsLoaded = false, colorsLoaded = false;
            // The callbacks must run before LoadSettings returns, because both flags are checked
            // on the next line.
            settings.AddComponent<GameSettings>().LoadSettings(ok => gameSettingsLoaded = ok);
            settings.AddComponent<ColorSettings>().LoadSettings(ok => colorsLoaded = ok);
            Assert.True(gameSettingsLoaded && colorsLoaded);
            Assert.Equal("default", GameSettings.Current.name);
            // With the default settings, an energy input of 0.2 is expected to give a change of 3.
            Assert.Equal(3, GameSettings.Current.GetEnergyBasedChange(0.2f));
            Assert.Equal("red", ColorSettings.Current.GetShirtColor("Red").name);
            Assert.NotEmpty(ColorSettings.Current.CareerHomeColors);
        }

        [Fact]
        public void SaveSlotIsCreatedListedLoadedAndDeleted()
        {
            DatabaseManager db = Boot();
            GameSaveInfo first = new GameSaveInfo { teamName = "Ashford United", year = 1, week = 0, competitionName = "First Div." };
            db.AddGameSave(first);
            db.MarkGameSaveAsLastLoaded(first);
            // Player 7's energy of 55 is written while the first save is the active database.
            db.InsertOrReplace(new PlayerDynamicSaveData { id = 7, trueEnergy = 55f });

            GameSaveInfo second = new GameSaveInfo { teamName = "Real Almadena", year = 1, week = 0, competitionName = "Segunda" };
            db.AddGameSave(second);
            // Switching away from the first save writes it to gamesave_<id>.bytes under
            // persistentDataPath. The second save is then the last loaded one, and the 20 below
            // goes into its database.
            db.SwitchGameSaveDB(first, second);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "gamesave_" + first.id + ".bytes")));
            Assert.Equal(2, db.GetGameSaves().Count);
            Assert.Equal(second.id, db.GetLastLoadedGameSave().id);
            db.InsertOrReplace(new PlayerDynamicSaveData { id = 7, trueEnergy = 20f });

            db.SwitchGameSaveDB(second, first);
            // Switching back brings back 55, not 20, so each save keeps its own
            // PlayerDynamicSaveData rows.
            Assert.Equal(55f, db.LoadPlayerDynamicSaveData(7).trueEnergy);
            // GameModificationStart marks a backup point. The 10 written afterwards is undone by
            // LoadBackupSave, and the modification counts as ended for this save only after
            // GameModificationEnd.
            db.GameModificationStart();
            db.InsertOrReplace(new PlayerDynamicSaveData { id = 7, trueEnergy = 10f });
            Assert.True(db.LoadBackupSave());
            Assert.Equal(55f, db.LoadPlayerDynamicSaveData(7).trueEnergy);
            Assert.False(db.HasModificationedEnded(first));
            db.GameModificationEnd();
            Assert.True(db.HasModificationedEnded(first));

            // Removing the second save deletes its file and its listing; the first save stays.
            db.RemoveGameSave(second);
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "gamesave_" + second.id + ".bytes")));
            Assert.Equal(new[] { first.id }, db.GetGameSaves().ConvertAll(s => s.id).ToArray());
        }

        [Fact]
        public void PlayerDynamicInfoAndFormationSetupAreSavedAndReadBack()
        {
            DatabaseManager db = Boot();
            PlayerTeam team = db.GetInitialPlayerTeamData(1, 2);
            // GetPlayers fills team.Players, which the loop below indexes up to position 17.
            team.GetPlayers(false, false);
            db.CreateInitialCareerData(new CareerPlayerData { id = 1, name = "Manager", teamName = team.name, countryId = 1, seasonNumber = 1, Team = team, ManagerData = new ManagerData { id = 1, money = 50000, level = 1 } });

            PlayerData player = team.Players[3];
            player.LoadOrCreateDynamicInfo(true);
            player.DynamicInfo.SetInjured(3, false);
            player.DynamicInfo.SetEnergyValue(60f);
            player.DynamicInfo.ReceivedCard(FoulCheck.ECardType.YellowCard);
            // Indices 0 to 9 take the pitch index of the same number, index 10 goes in goal and
            // the rest are benched. Player 3 thus gets (EPitchIndex)3, which the check at the end
            // expects to equal Player4.
            for (int i = 0; i < team.Players.Count; i++)
            {
                team.Players[i].DynamicInfo.PitchIndex = i < 10 ? (EPitchIndex)i : (i == 10 ? EPitchIndex.GoalKeeper : EPitchIndex.Benched);
            }
            // The team and its T442 setup are both saved before anything is read back.
            team.SavePlayerTeam();
            team.SaveFormationSetup(EFormationType.T442);

            Assert.Equal(team.name, db.LoadPlayerTeam().name);
            PlayerData loaded = db.LoadPlayerPlayers().Find(p => p.id == player.id);
            // The loaded copy gets its dynamic info the same way the original did, before its
            // injury, energy and card are compared.
            loaded.LoadOrCreateDynamicInfo(true);
            Assert.True(loaded.DynamicInfo.IsInjured);
            Assert.Equal(3, loaded.DynamicInfo.InjuryRounds);
            Assert.Equal(60f, loaded.DynamicInfo.TrueEnergy);
            Assert.Equal(FoulCheck.ECardType.YellowCard, loaded.DynamicInfo.Card);
            Assert.Equal(1, loaded.DynamicInfo.CardYellowCount);
            // Clearing the cache makes Load read the formation from the database instead of
            // reusing an object in memory.
            TeamFormationData.ClearCache();
            Dictionary<int, EPitchIndex> slots = TeamFormationData.Load(team.id, EFormationType.T442).GetPitchIndices();
            Assert.Equal(EPitchIndex.Player4, slots[player.id]);
            Assert.Equal(EPitchIndex.Benched, slots[team.Players[17].id]);
        }

        [Fact]
        public void SafetyCheckUpgradesOldTables()
        {
            DatabaseManager db = Boot();
            // The two tables are replaced by narrower schemas, and one IncidentData row is added.
            // SafetyCheck must add the missing columns and keep the existing row readable.
            db.m_dynamicDatabase.Execute("DROP TABLE PlayerDynamicSaveData");
            db.m_dynamicDatabase.Execute("CREATE TABLE PlayerDynamicSaveData (id integer PRIMARY KEY, teamId integer, trueEnergy float)");
            db.m_dynamicDatabase.Execute("DROP TABLE IncidentData");
            db.m_dynamicDatabase.Execute("CREATE TABLE IncidentData (id integer PRIMARY KEY, incidentType integer, description varchar)");
            db.m_dynamicDatabase.Execute("INSERT INTO IncidentData (id, incidentType, description) VALUES (4, 3, 'old')");

            db.SafetyCheck();

            Assert.Contains("injuryLength", Columns(db, "PlayerDynamicSaveData"));
            List<string> incidentColumns = Columns(db, "IncidentData");
            Assert.Contains("headerTranslationKey", incidentColumns);
            Assert.Contains("descTranslationKey", incidentColumns);
            Assert.Contains("relevateCompetitionId", incidentColumns);
            Assert.Equal("old", db.GetSavedIncident(4).description);
        }

        [Fact]
        public void FillerTeamsGetNegativeIdsAndAreReadFromTheSave()
        {
            DatabaseManager db = Boot();
            db.CreateInitialFillerTeamsTransaction();
            // The test creates the TeamCompetitionMapping table itself before generating filler
            // teams.
            db.m_dynamicDatabase.CreateTable<TeamCompetitionMapping>();

            List<TeamData> teams = FillerTeams.Generate(FillerTeams.ECupType.FA, 2, 3);
            FillerTeams.SaveAllGeneratedTeams();

            // Filler ids count down from -1, so two teams take -1 and -2 and the next free id is
            // -3. Their players also get negative ids and belong to their team.
            Assert.Equal(new[] { -1, -2 }, teams.ConvertAll(t => t.id).ToArray());
            Assert.True(db.GetTeam(-2).isFillerTeam);
            FullTeamData full = db.GetFullTeamData(-2);
            Assert.Equal(18, full.Players.Count);
            Assert.True(full.Players.TrueForAll(p => p.id < 0 && p.teamId == -2));
            Assert.Equal(-3, db.GetFirstAvailableFillerTeamId());
        }
    }
}
