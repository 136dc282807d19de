/*
 * Drives the menu scene through Host's Program, tapping buttons by name or sending OnClick
 * straight to components, and steps the engine between taps so screens, loading and scene changes
 * can settle. Every test begins with BootMenus, which must run before MenuHandler.Instance or the
 * managers are touched. Results are read back from shared singletons such as TeamManager,
 * CareerManager and SoundManager, and some fields are read by string name through TestGame.Field,
 * so renaming those fields breaks the tests only at run time.
 */
using System;
using System.Collections.Generic;
using Core.Career;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The menu scene's screens, as Host builds them: quick match setup, new career settings, the career hub with its
    // incidents and tables, the squad screen.
    public class MenuTests
    {
        // The menu scene as Host builds it, the main menu shown.
        private static MenuHandler BootMenus()
        {
            // TestGame is reset before Program starts so each test begins with the state of a
            // fresh boot.
            TestGame.Reset();
            Program.Start(Application.persistentDataPath);
            // The ShowMenu result is asserted, so a boot that never reaches the main menu fails
            // here and not in a later tap.
            Assert.True(Program.ShowMenu(MenuHandler.Instance.m_mainMenu));
            return MenuHandler.Instance;
        }

        [Fact]
        public void QuickMatchPicksThePlayersTeamThenTheCpusATapOnTheCpuTeamSwapsThemAndPlayStartsTheMatch()
        {
            MenuHandler menus = BootMenus();
            Program.Tap(menus.m_mainMenu, "QuickMatchButton");
            TeamSelectMenu menu = menus.m_teamSelectMenu;
            Assert.True(Program.ShowMenu(menu));
            SelectTeamButton[] buttons = menu.m_selectTeamButtons;
            // The buttons must list the teams in TeamManager.TeamInfos order; the index checks
            // after the swap rely on button i holding TeamInfos[i].
            Assert.Equal(TeamManager.Instance.TeamInfos.ConvertAll(t => t.name), Array.ConvertAll(buttons, b => b.TeamName));

            // The first two teams picked as it shows: the player's, then the CPU's; a tap on the CPU's swaps them.
            Assert.True(Engine.RunUntil(() => buttons[1].IsSelected, 120));
            // Sixty frames let the P/C labels catch up with the selection before they are read.
            Engine.Run(60);
            Assert.Equal("P", buttons[0].m_playerOrCPULabel.text);
            Assert.Equal("C", buttons[1].m_playerOrCPULabel.text);
            // OnClick is sent to the component itself, so no input system or hit test is involved.
            buttons[1].SendMessage("OnClick");
            Engine.Run(60);
            Assert.Equal("P", buttons[1].m_playerOrCPULabel.text);
            Assert.Equal("C", buttons[0].m_playerOrCPULabel.text);

            // Next: the TeamManager gets the two teams, the player's first; the formation screen's play starts the match.
            Program.Tap(menu, "NextButton");
            // After the swap, button 1 is the player's, so team 1 must be TeamInfos[1] and team 2
            // TeamInfos[0].
            Assert.Equal(TeamManager.Instance.TeamInfos[1].id, TeamManager.Instance.m_team1.Info.id);
            Assert.Equal(TeamManager.Instance.TeamInfos[0].id, TeamManager.Instance.m_team2.Info.id);
            FormationMenu formation = menus.m_formationMenu;
            Assert.True(Program.ShowMenu(formation));
            // Play is pressed only once the formation screen's m_okToPlay flag reads true, waiting
            // up to 120 frames.
            Assert.True(Engine.RunUntil(() => TestGame.Field<bool>(formation, "m_okToPlay"), 120));
            formation.m_playButton.SendMessage("OnClick");
            // Loading the match scene may take up to 600 frames before a GameManager exists.
            Assert.True(Engine.RunUntil(() => GameManager.HasInstance, 600));
            Assert.Equal(Scenes.GameSceneName, Engine.LoadedSceneName);
            // Ten field players plus the separate GoalKeeper make the eleven.
            Assert.Equal(10, TeamManager.Instance.PlayerControlledTeam.FieldPlayers.Count);   // and the keeper
            Assert.NotNull(TeamManager.Instance.PlayerControlledTeam.GoalKeeper);
        }

        [Fact]
        public void CareerStartsANewCareerWithTheChosenCountryAvatarAndShirtColourLeftByBackThenLoadsTheSavedOne()
        {
            MenuHandler menus = BootMenus();
            Program.Tap(menus.m_mainMenu, "CareerButton");
            Assert.True(Program.ShowMenu(menus.m_careerMenuNew));
            UINewCareerSettings settings = menus.m_careerMenuNew.m_careerSettings;
            // One press of the league arrow moves the country from index 0 to index 1, the value
            // checked against GetAllCountries()[1].
            settings.m_leagueRightButton.SendMessage("OnClick");
            // Choosing the second avatar sets the player name that is asserted below and again
            // after the career is saved and reloaded.
            settings.m_avatarSelector.m_avatars[1].m_button.SendMessage("OnClick");
            // The home colour is read after OnNext, so the expected value is whatever the picker
            // moved to, not a fixed colour.
            settings.m_homeColorPicker.OnNext(null);
            CountryData country = settings.SelectedCountry;
            // Country and colour are captured before Start so they can be compared with what
            // CareerManager.PlayerData stores.
            string homeColor = settings.PlayerColorChoices.homeShirtColor;
            Assert.Equal(DatabaseManager.Instance.GetAllCountries()[1].id, country.id);
            Assert.Equal("Ms. Pixel", settings.PlayerName);
            Assert.Equal(settings.m_homeColorPicker.SelectedColor.name, homeColor);

            Program.Tap(menus.m_careerMenuNew, "StartButton");
            Assert.True(Program.ShowMenu(menus.m_careerMenu));
            Assert.Equal(country.id, CareerManager.PlayerData.countryId);
            Assert.Equal("Ms. Pixel", CareerManager.PlayerData.name);
            Assert.Equal(homeColor, CareerManager.PlayerData.Team.homeKitShirt);

            // The hub's back leaves the career for the main menu; career goes on with the saved career.
            Engine.RunSeconds(1f);   // the loading screen hides
            Program.Tap(menus.m_careerMenu, "BackButton");
            Assert.True(Program.ShowMenu(menus.m_mainMenu));
            // Back from the hub must end the career, not just change screens.
            Assert.False(CareerManager.InCareer);
            // With a career saved, the career button leads straight to the hub instead of the
            // new-career settings, and the name shows that the same career was loaded.
            Program.Tap(menus.m_mainMenu, "CareerButton");
            Assert.True(Program.ShowMenu(menus.m_careerMenu));
            Assert.Equal("Ms. Pixel", CareerManager.PlayerData.name);
        }

        [Fact]
        public void CareerHubsNextShowsTheQueuedIncidentsThenTheSquadAndASimulatedWinEveryResultOfTheRound()
        {
            MenuHandler menus = BootMenus();
            // StartNewCareer gives the player's team the name passed here.
            Program.StartNewCareer("MyTeam");
            CareerMenu hub = menus.m_careerMenu;

            // The hub closes the training running behind the menus.
            Assert.Same(hub, menus.CurrentMenu);
            // No tutorial sequence may still be running once the hub is current.
            Assert.False(TutorialGameManager.Instance.SequenceOverseer.IsRunningAnySequence);

            // Next: the round's news first, answered one by one (an offer refused); then the squad.
            Program.AnswerIncidents();   // the season's opening news
            // The yes/no prompt makes the popup offer yes and no instead of OK; the loop below
            // then answers it with no.
            Incident offer = Incident.CreateIncident(IncidentData.EIncidentType.GenericTextInfo, IncidentData.EVisualStyle.InternalTeamEmail, "Offer", "Body");
            offer.IncidentData.yesNoPrompt = true;
            CareerManager.AddInfoIncident(offer);
            hub.m_nextButton.gameObject.SendMessage("OnClick");
            Assert.True(UIIncidentPopup.IsShowing);
            // Each popup is answered with OK when that button is active, otherwise with no, and
            // one frame is stepped so it can close or the next queued incident can appear; the
            // loop stops when none is found.
            for (UIIncidentPopup popup; (popup = UnityEngine.Object.FindObjectOfType<UIIncidentPopup>()) != null; )
            {
                (popup.m_okButton.activeSelf ? popup.m_okButton : popup.m_noButton).SendMessage("OnClick");
                Engine.Step();
            }
            // The refused offer's response must be recorded as No, and the queue must be empty.
            Assert.Equal(IncidentData.EIncidentResponse.No, offer.IncidentData.incidentResponse);
            Assert.False(CareerManager.HasIncidentQueued);
            Assert.True(Program.ShowMenu(hub));
            // With no incidents left, the same next button moves on to the squad screen.
            hub.m_nextButton.gameObject.SendMessage("OnClick");
            Assert.True(Program.ShowMenu(menus.m_careerFormationMenu));

            // Back at the hub, a simulated win: the week's standings, a row for every match of the round.
            menus.m_careerFormationMenu.m_backButton.SendMessage("OnClick");
            Assert.True(Program.ShowMenu(hub));
            Program.Tap(hub, "SimulateWinButton");
            Assert.True(Engine.RunUntil(() => UIWeeklyStandings.IsShowing, 120));
            // One more frame after IsShowing before the standings rows are read.
            Engine.Step();
            UIWeeklyStandings shown = UnityEngine.Object.FindObjectOfType<UIWeeklyStandings>();
            List<UIStandingResultRow> rows = TestGame.Field<List<UIStandingResultRow>>(shown, "m_standingRows");
            // Match-ups with a team id of 0 on either side are dropped before counting, so the
            // expected total matches the rows the standings show.
            List<MatchUp> played = CareerManager.GetLastPlayedRound().MatchUps.FindAll(m => m.homeTeamId != 0 && m.awayTeamId != 0);
            Assert.Equal(played.Count, rows.Count);
            // Each score is written home-away, so a 2 to 1 home win is "2-1", and rows must follow
            // the round's match-up order.
            Assert.Equal(played.ConvertAll(m => m.homeTeamScore + "-" + m.awayTeamScore), rows.ConvertAll(r => r.m_scoreLabel.text));
        }

        [Fact]
        public void CareerRoundPlayedInTheMatchSceneEndsBackAtTheHubWhereMenuSoundsPlay()
        {
            MenuHandler menus = BootMenus();
            Program.StartNewCareer("MyTeam");
            CareerFormationMenu squad = menus.m_careerFormationMenu;
            // The completed-fixture count is taken before the round so exactly one more can be
            // expected afterwards.
            int played = CareerManager.CompleteFixtures.Count;
            // Up to three passes of answering incidents and pressing next; the loop stops as soon
            // as the squad screen is current, and the bound keeps it from running forever.
            for (int i = 0; i < 3 && menus.CurrentMenu != squad; i++)
            {
                Program.AnswerIncidents();
                menus.m_careerMenu.m_nextButton.gameObject.SendMessage("OnClick");
                Program.AnswerIncidents();
            }
            Assert.True(Program.ShowMenu(squad));

            // Play with the team under AI control (its popup: ok), the match, the outro's next, the match's earnings and
            // their next: back at the hub, the round played.
            TeamManager.Instance.PlayerTeamUnderAIControl = true;
            // Up to six presses: when a shop loading popup is on screen its OK is pressed,
            // otherwise play; after each press the engine runs until the match exists or another
            // popup appears.
            for (int i = 0; i < 6 && !GameManager.HasInstance; i++)
            {
                UIShopLoadingPopup popup = UnityEngine.Object.FindObjectOfType<UIShopLoadingPopup>();
                (popup != null ? popup.m_okButton : squad.m_playButton).SendMessage("OnClick");
                Engine.RunUntil(() => GameManager.HasInstance || UnityEngine.Object.FindObjectOfType<UIShopLoadingPopup>() != null, 600);
            }
            GameManager game = GameManager.Instance;
            // Program.MatchFrames bounds the whole match, and the wait ends only after the final
            // sequence has stopped.
            Assert.True(Engine.RunUntil(() => game.State == GameManager.EGameState.GameOver && !game.GetSequenceOverseer.IsRunningAnySequence, Program.MatchFrames));
            // Goals are read while this match's GameManager is at hand, for comparison with the
            // saved result.
            int goals = game.PlayerControlledTeamStatistics.Goals;
            Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<OutroScreenMenu>() != null, 600));
            UnityEngine.Object.FindObjectOfType<OutroScreenMenu>().m_nextButton.SendMessage("OnClick");
            // The earnings screen is looked up once; when it isn't found the wait below just runs
            // until the menu scene is loaded.
            UIPostCareerMatch earnings = UnityEngine.Object.FindObjectOfType<UIPostCareerMatch>();
            // Next is pressed on the earnings screen every frame until the menu scene is the
            // loaded one.
            Assert.True(Engine.RunUntil(() => { if (earnings != null) earnings.m_nextButton.SendMessage("OnClick"); return Engine.LoadedSceneName == Scenes.MenuSceneName; }, 600));
            Assert.True(Program.ShowMenu(MenuHandler.Instance.m_careerMenu));
            Assert.Equal(played + 1, CareerManager.CompleteFixtures.Count);
            MatchUp match = CareerManager.GetLastPlayedRound().PlayerMatch;
            // The player's goals are compared with whichever side of the match-up the player team
            // is on.
            Assert.Equal(goals, match.HomeTeam.IsPlayerTeam ? match.homeTeamScore : match.awayTeamScore);

            // A menu sound after the scene change plays: a coach row's click in the shop.
            List<LogType> logs = new List<LogType>();
            // The log handler collects only log types, so any exception logged during the shop
            // steps fails the last assert.
            Application.logMessageReceived += (message, stack, type) => logs.Add(type);
            CareerShopMenu shop = MenuHandler.Instance.m_careerShopMenu;
            MenuHandler.Instance.m_careerMenu.m_shopButton.gameObject.SendMessage("OnClick");
            Assert.True(Program.ShowMenu(shop));
            // The second tab of the shop's tab bar is expected to fill the shop with StaffItemRow
            // rows.
            shop.m_shopTabBar.m_shopButtons[1].gameObject.SendMessage("OnClick");
            Assert.True(Engine.RunUntil(() => shop.GetComponentsInChildren<StaffItemRow>().Length > 0, 120));
            shop.GetComponentsInChildren<StaffItemRow>()[0].gameObject.SendMessage("OnClick");
            // The click sound is looked up on the MenuSounds found after the scene change and must
            // be playing.
            Assert.True(SoundManager.Instance.IsPlaying(UnityEngine.Object.FindObjectOfType<MenuSounds>().m_sounds[(int)MenuSounds.ESound.Click]));
            Assert.DoesNotContain(LogType.Exception, logs);
        }

        [Fact]
        public void SquadScreenPlacesTheFormationSavesASwapRefusesABannedPlayerAndAutoSortsTheAvailableBest()
        {
            MenuHandler menus = BootMenus();
            Program.StartNewCareer("MyTeam");
            CareerFormationMenu squad = menus.m_careerFormationMenu;
            Program.Tap(menus.m_careerMenu, "SquadButton");
            Assert.True(Program.ShowMenu(squad));
            FullTeamData team = TeamManager.Instance.PlayerControlledTeam.Info;
            // Starters are every player whose pitch index is not Benched; the list is rebuilt on
            // each call, so it always reflects the latest change.
            Func<List<PlayerData>> starters = () => team.Players.FindAll(p => p.DynamicInfo.PitchIndex != EPitchIndex.Benched);
            // Rows are found by their PlayerInfo, so a click goes to the row of that exact player.
            Action<PlayerData> click = player => TestGame.Field<List<UIFormationRow>>(squad, "m_playerRows").Find(r => r.PlayerInfo == player).SendMessage("OnClick");

            // Another formation: the eleven take its positions.
            FormationSelection.EventOnFormationTypeSelected(EFormationType.T433);
            FormationDataHandler shape = TeamManager.Instance.FormationMappings.CreateHandler(EFormationType.T433);
            List<EFormationPosition> positions = new List<EFormationPosition>();
            // The expected positions come from the 4-3-3 handler for indices 0 to 10; both lists
            // are sorted so the eleven are compared as a set, ignoring which player holds which
            // position.
            for (int i = 0; i < 11; i++)
            {
                EFormationPosition position;
                Assert.True(shape.FindBestPosition(i, out position));
                positions.Add(position);
            }
            List<EFormationPosition> placed = starters().ConvertAll(p => p.DynamicInfo.CurrentPosition);
            positions.Sort();
            placed.Sort();
            Assert.Equal(positions, placed);

            // A starter, the swap button, a substitute: they change places and the line-up is saved.
            PlayerData starter = starters().Find(p => p.DynamicInfo.CurrentPosition != EFormationPosition.GK);
            List<PlayerData> subs = team.Players.FindAll(p => p.DynamicInfo.PitchIndex == EPitchIndex.Benched);
            EPitchIndex slot = starter.DynamicInfo.PitchIndex;
            EFormationPosition role = starter.DynamicInfo.CurrentPosition;
            // The order is starter, swap button, substitute; the substitute takes the starter's
            // role and the starter goes to the bench.
            click(starter);
            squad.m_uiSwapButton.gameObject.SendMessage("OnClick");
            click(subs[0]);
            Assert.Equal(role, subs[0].DynamicInfo.CurrentPosition);
            Assert.Equal(EPitchIndex.Benched, starter.DynamicInfo.PitchIndex);
            // The cache is cleared so Load reads the saved line-up and the check can't pass on a
            // cached copy.
            TeamFormationData.ClearCache();
            Assert.Equal(slot, TeamFormationData.Load(team.id, EFormationType.T433).GetPitchIndices()[subs[0].id]);

            // A banned substitute can't come in.
            subs[1].DynamicInfo.ReceivedCard(FoulCheck.ECardType.RedCard);
            click(subs[0]);
            squad.m_uiSwapButton.gameObject.SendMessage("OnClick");
            click(subs[1]);
            Assert.Equal(role, subs[0].DynamicInfo.CurrentPosition);
            Assert.Equal(EPitchIndex.Benched, subs[1].DynamicInfo.PitchIndex);

            // Auto: an injured starter makes way; the eleven are all available, the keeper's place a keeper's.
            PlayerData injured = starters().Find(p => p.DynamicInfo.CurrentPosition != EFormationPosition.GK);
            injured.DynamicInfo.SetInjured(2, false);
            // Auto is tapped only after the row panel has fully faded in.
            Assert.True(Engine.RunUntil(() => squad.m_playerRowPanel.alpha >= 1f, 120));
            Program.Tap(squad, "AutoButton");
            Assert.Equal("Auto: best", squad.m_autoButtonLabel.text);
            Assert.Equal(EPitchIndex.Benched, injured.DynamicInfo.PitchIndex);
            Assert.Equal(11, starters().Count);
            Assert.All(starters(), p => Assert.False(p.DynamicInfo.IsInjured || p.DynamicInfo.IsBanned));
            // The player placed at GK must be one whose StartPosition is GK.
            Assert.Equal(EFormationPosition.GK, starters().Find(p => p.DynamicInfo.CurrentPosition == EFormationPosition.GK).StartPosition);
        }

        [Fact]
        public void HubsStandingsSortByPointsGoalDifferenceAndGoalsWithTheMappingsLines()
        {
            MenuHandler menus = BootMenus();
            Program.StartNewCareer("MyTeam");
            Competition league = CareerManager.PlayerLeague;
            // Three teams are given 9 points each in the sorted standings: entry 3 with 5-1 (+4),
            // entry 5 with 7-3 (+4) and entry 6 with 3-0 (+3).
            List<StandingsEntry> entries = league.TeamPools[0].Standings.GetSortedStandings();
            // Equal points: goal difference first, then goals.
            entries[3].points = 9;
            entries[3].goalsFor = 5;
            entries[3].goalsAgainst = 1;
            entries[5].points = 9;
            entries[5].goalsFor = 7;
            entries[5].goalsAgainst = 3;
            entries[6].points = 9;
            entries[6].goalsFor = 3;
            entries[6].goalsAgainst = 0;

            UILeagueTable table = menus.m_careerMenu.m_standingsTable;
            // The table is repopulated after the edits and one frame is run so the rows are built.
            table.RepopulateTable();
            Engine.Run(1);

            List<UICompetitionTableRowLeague> rows = TestGame.Field<List<GameObject>>(table, "m_tableRows").ConvertAll(r => r.GetComponent<UICompetitionTableRowLeague>());
            Assert.Equal(entries.Count, rows.Count);
            // The expected order is entry 5 (+4, 7 goals), entry 3 (+4, 5 goals), then entry 6
            // (+3): equal difference is settled by goals scored.
            Assert.Equal(new[] { "9", "9", "9" }, new[] { rows[0].m_pointsLabel.text, rows[1].m_pointsLabel.text, rows[2].m_pointsLabel.text });
            Assert.Equal(new[] { "4", "4", "3" }, new[] { rows[0].m_goalDifferenceLabel.text, rows[1].m_goalDifferenceLabel.text, rows[2].m_goalDifferenceLabel.text });
            Assert.Equal(CareerTeamDataManager.GetTeam(entries[5].teamId).name, rows[0].m_teamLabel.text);
            for (int rank = 1; rank <= rows.Count; rank++)
            {
                // A mapping counts from the top with a positive id or from the bottom with a
                // negative one; with 10 rows, rank 10 gives 10 - 11 = -1 and rank 9 gives -2.
                CompetitionPromotionMapping mapping = league.PromotionsFrom.Find(p => (int)p.qualificationTypeId == rank || (int)p.qualificationTypeId == rank - (rows.Count + 1));
                Assert.Equal(mapping != null ? mapping.displayTableLine : CompetitionPromotionMapping.EDisplayTableLine.None, rows[rank - 1].TableLine);
            }
            // At least one row must show a line, so the loop above can't pass with every row at
            // None.
            Assert.Contains(rows, r => r.TableLine != CompetitionPromotionMapping.EDisplayTableLine.None);
        }
    }
}
