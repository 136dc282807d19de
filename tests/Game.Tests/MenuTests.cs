using System;
using System.Collections.Generic;
using System.Reflection;
using Core.Career;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The menus: quick match setup, new career settings, the squad screen, the career hub's incidents and the tables.
    public class MenuTests
    {
        private static T Add<T>(GameObject parent, string name) where T : Component
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                go.transform.parent = parent.transform;
            }
            return go.AddComponent<T>();
        }

        private static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        // A screen as its scene holds it: each widget field left unset gets a child object with that widget, wired
        // the same way to the given depth; widget arrays and lists get one; other screens are not its widgets.
        private static T Wire<T>(T widget, int depth = 4) where T : Component
        {
            foreach (FieldInfo field in widget.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                Type type = field.FieldType;
                Type item = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : type;
                System.Collections.IList items = type != item ? (System.Collections.IList)field.GetValue(widget) : null;
                if (!field.IsPublic && !field.IsDefined(typeof(SerializeField)) || depth < 0 || (type == item ? field.GetValue(widget) != null : items != null && items.Count > 0)
                    || item != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(item) || item.IsAbstract || typeof(Menu).IsAssignableFrom(item)))
                {
                    continue;
                }
                GameObject child = new GameObject(field.Name);
                child.transform.parent = widget.transform;
                object value = item == typeof(GameObject) ? child : item == typeof(Transform) ? child.transform : (object)Wire(child.AddComponent(item), depth - 1);
                if (type == item)
                {
                    field.SetValue(widget, value);
                }
                else
                {
                    items = type.IsArray ? Array.CreateInstance(item, 1) : (System.Collections.IList)Activator.CreateInstance(type);
                    if (type.IsArray) items[0] = value; else items.Add(value);
                    field.SetValue(widget, items);
                }
            }
            return widget;
        }

        // The menu scene as Host builds it: camera, databases, services, MenuHandler.
        private static void BootMenus()
        {
            TestGame.Reset();
            Host.Program.Start(Application.persistentDataPath);
            Engine.Run(2);
        }

        [Fact]
        public void TeamSelectPicksThePlayersTeamThenTheCpusAndAClickOnTheCpuTeamSwapsThem()
        {
            BootMenus();
            GameObject go = new GameObject("TeamSelectMenu");
            go.SetActive(false);
            TeamSelectMenu menu = go.AddComponent<TeamSelectMenu>();
            menu.m_versusComponent = Add<MenuComponent>(go, "Versus");
            menu.m_teamDisplayLeft = Add<MenuComponent>(go, "Left").gameObject.AddComponent<TeamDisplay>();
            menu.m_teamDisplayRight = Add<MenuComponent>(go, "Right").gameObject.AddComponent<TeamDisplay>();
            menu.m_teamDisplayLeft.m_nameLabel = Add<UILabel>(go, "LeftName");
            menu.m_teamDisplayRight.m_nameLabel = Add<UILabel>(go, "RightName");
            menu.m_selectTeamButtons = new SelectTeamButton[3];
            List<TeamData> teams = new List<TeamData>();
            for (int i = 0; i < 3; i++)
            {
                SelectTeamButton button = Add<SelectTeamButton>(go, "Team" + i);
                button.m_nameLabel = Add<UILabel>(button.gameObject, "Name");
                button.m_playerOrCPULabel = Add<UILabel>(button.gameObject, "PlayerOrCPU");
                button.m_background = Add<UISprite>(button.gameObject, "Background");
                menu.m_selectTeamButtons[i] = button;
                teams.Add(new TeamData { id = i + 1, name = "Team " + i });
            }
            Set(menu, "m_teamInfos", teams);
            go.SetActive(true);
            Engine.Run(2);

            menu.m_selectTeamButtons[0].OnClick();
            menu.m_selectTeamButtons[1].OnClick();
            Engine.Run(60);
            Assert.Equal("Team 0", TestGame.Field<TeamData>(menu, "m_selectedTeam").name);
            Assert.Equal("Team 1", TestGame.Field<TeamData>(menu, "m_opponentTeam").name);

            menu.m_selectTeamButtons[1].OnClick();
            Engine.Run(60);
            Assert.Equal("Team 1", TestGame.Field<TeamData>(menu, "m_selectedTeam").name);
            Assert.Equal("Team 0", TestGame.Field<TeamData>(menu, "m_opponentTeam").name);
            Assert.Equal("P", menu.m_selectTeamButtons[1].m_playerOrCPULabel.text);

            // Next: the TeamManager gets the two teams, the player's first; the formation screen's play starts the match.
            GameObject root = new GameObject("FormationMenu");
            root.SetActive(false);
            FormationMenu formation = Wire(Add<FormationMenu>(root, "FormationMenu"));
            formation.m_playButton.AddComponent<UIButtonScaleOnClick>();
            Add<UISprite>(formation.m_playButton, "Sprite");
            Add<UILabel>(formation.m_playButton, "Label");
            MenuHandler.Instance.m_formationMenu = formation;
            root.SetActive(true);
            menu.SendMessage("GotoNextMenu");
            Assert.Equal(2, TeamManager.Instance.m_team1.Info.id);
            Assert.Equal(1, TeamManager.Instance.m_team2.Info.id);
            Assert.True(Engine.RunUntil(() => MenuHandler.Instance.CurrentMenu == formation && !MenuHandler.Instance.IsChangingMenu, 120));
            Assert.True(Engine.RunUntil(() => TestGame.Field<bool>(formation, "m_okToPlay"), 120));
            formation.SendMessage("GotoGame");
            Assert.True(Engine.RunUntil(() => GameManager.HasInstance, 600));
            Assert.Equal(Scenes.GameSceneName, Engine.LoadedSceneName);
            Assert.Equal(10, TeamManager.Instance.PlayerControlledTeam.FieldPlayers.Count);   // and the keeper
            Assert.NotNull(TeamManager.Instance.PlayerControlledTeam.GoalKeeper);
        }

        // A new career and the career screens as the menu scene holds them, the hub and the squad handed to the MenuHandler;
        // the hub shown.
        private static CareerMenu BuildCareerMenus(out CareerFormationMenu squad)
        {
            Host.Program.StartNewCareer("MyTeam");
            GameObject root = new GameObject("CareerMenus");
            root.SetActive(false);
            GameObject prefabs = new GameObject("Prefabs");   // inactive: templates out of play
            prefabs.SetActive(false);
            CareerMenu hub = Wire(Add<CareerMenu>(root, "CareerMenu"));
            hub.m_managerButton.gameObject.AddComponent<BoxCollider>();
            hub.m_shopButton.gameObject.AddComponent<BoxCollider>();
            hub.m_nextButton.gameObject.AddComponent<UISprite>();
            hub.m_standingsTable.m_tableRowObject = Wire(Add<UICompetitionTableRowLeague>(prefabs, "StandingsRow")).gameObject;
            hub.m_fixturesTable.m_tableRowObject = Wire(Add<UILeagueFixturesTableEntry>(prefabs, "FixturesRow")).gameObject;
            hub.m_incidentPrefab = Wire(Add<UIIncidentPopup>(prefabs, "IncidentPopup")).gameObject;
            UIWeeklyStandings standings = Wire(Add<UIWeeklyStandings>(prefabs, "WeeklyStandings"));
            standings.m_incidentsPopup = hub.m_incidentPrefab;
            hub.m_newsPrefab = standings.gameObject;
            squad = Wire(Add<CareerFormationMenu>(root, "CareerFormationMenu"));
            MenuHandler.Instance.m_careerMenu = hub;
            MenuHandler.Instance.m_careerFormationMenu = squad;
            root.SetActive(true);

            Engine.RunUntil(() => MenuHandler.Instance.CurrentMenu != null && !MenuHandler.Instance.IsChangingMenu, 120);
            MenuHandler.Instance.GotoCareerMenu();
            Engine.RunUntil(() => MenuHandler.Instance.CurrentMenu == hub && !MenuHandler.Instance.IsChangingMenu, 120);
            return hub;
        }

        [Fact]
        public void CareerHubsNextShowsTheQueuedIncidentsThenTheSquadAndAfterTheMatchEveryResultOfTheRound()
        {
            BootMenus();
            CareerFormationMenu squad;
            CareerMenu hub = BuildCareerMenus(out squad);

            // The hub closes the training running behind the menus.
            Assert.Same(hub, MenuHandler.Instance.CurrentMenu);
            Assert.False(TutorialGameManager.Instance.SequenceOverseer.IsRunningAnySequence);

            // Next: the round's news first, answered one by one; then the squad.
            hub.SendMessage("OnNextClick");
            Assert.True(UIIncidentPopup.IsShowing);
            UIIncidentPopup popup = UnityEngine.Object.FindObjectOfType<UIIncidentPopup>();
            while (UIIncidentPopup.IsShowing)
            {
                (popup.m_okButton.activeSelf ? popup.m_okButton : popup.m_yesButton).SendMessage("OnClick");
                Engine.Step();
            }
            Assert.False(CareerManager.HasIncidentQueued);
            Engine.RunUntil(() => !MenuHandler.Instance.IsChangingMenu, 120);
            Assert.Same(hub, MenuHandler.Instance.CurrentMenu);
            hub.SendMessage("OnNextClick");
            Assert.True(Engine.RunUntil(() => MenuHandler.Instance.CurrentMenu == squad && !MenuHandler.Instance.IsChangingMenu, 120));

            // The match played, back at the hub: the week's standings, a row for every match of the round.
            List<Incident> raised = new List<Incident>();
            Host.Program.PlayRound(raised);
            MenuHandler.Instance.GotoCareerMenu(true);
            Assert.True(Engine.RunUntil(() => UIWeeklyStandings.IsShowing, 120));
            Engine.Step();
            UIWeeklyStandings shown = UnityEngine.Object.FindObjectOfType<UIWeeklyStandings>();
            List<UIStandingResultRow> rows = TestGame.Field<List<UIStandingResultRow>>(shown, "m_standingRows");
            List<MatchUp> played = CareerManager.GetLastPlayedRound().MatchUps.FindAll(m => m.homeTeamId != 0 && m.awayTeamId != 0);
            Assert.Equal(played.Count, rows.Count);
            Assert.Equal(played.ConvertAll(m => m.homeTeamScore + "-" + m.awayTeamScore), rows.ConvertAll(r => r.m_scoreLabel.text));
        }

        [Fact]
        public void NewCareerGetsTheChosenCountryAvatarAndShirtColour()
        {
            BootMenus();
            bool loaded = false;
            new GameObject("ColorSettings").AddComponent<ColorSettings>().LoadSettings(ok => loaded = ok);
            Assert.True(loaded);

            GameObject go = new GameObject("CareerMenuNew");
            go.SetActive(false);
            CareerMenuNew menu = go.AddComponent<CareerMenuNew>();
            menu.m_loadingOverlay = new GameObject("Overlay");
            UINewCareerSettings settings = Add<UINewCareerSettings>(go, "Settings");
            menu.m_careerSettings = settings;
            menu.m_components = new MenuComponent[] { settings };
            menu.m_extraHideComponents = new MenuComponent[0];
            settings.m_playerNameLabel = Add<UILabel>(go, "PlayerName");
            settings.m_teamNameLabel = Add<UILabel>(go, "TeamName");
            settings.m_countryNameLabel = Add<UILabel>(go, "Country");
            settings.m_playerNameInput = Add<BoxCollider>(go, "PlayerInput").gameObject.AddComponent<UIInput>();
            settings.m_teamNameInput = Add<UIInput>(go, "TeamInput");
            settings.m_leagueLeftButton = new GameObject("Left");
            settings.m_leagueRightButton = new GameObject("Right");
            settings.m_divisionStartSelect = Add<DevDivisionSelectSpin>(go, "Division");
            settings.m_divisionStartSelect.m_parent = new GameObject("Divisions").transform;
            settings.m_divisionStartSelect.m_prefab = Add<UILabel>(null, "DivisionItem");
            UIColorSelectSpin[] pickers = new UIColorSelectSpin[2];
            for (int i = 0; i < 2; i++)
            {
                pickers[i] = Add<UIColorSelectSpin>(go, "Colors" + i);
                pickers[i].m_itemPrefab = new GameObject("ColorItem");
            }
            settings.m_homeColorPicker = pickers[0];
            settings.m_awayColorPicker = pickers[1];
            UIAvatarSelector avatars = Add<UIAvatarSelector>(go, "Avatars");
            foreach (bool female in new[] { false, true })
            {
                avatars.m_avatars.Add(new UIAvatarSelector.AvatarMapping { m_button = new GameObject("Avatar"), m_selection = new GameObject("Selected"), m_largeSpriteName = female ? "manager_f" : "manager_m", m_isFemale = female });
            }
            settings.m_avatarSelector = avatars;
            go.SetActive(true);
            Engine.Run(2);

            menu.Show(null);
            settings.m_leagueRightButton.SendMessage("OnClick");
            avatars.m_avatars[1].m_button.SendMessage("OnClick");
            pickers[0].OnNext(null);
            CountryData country = settings.SelectedCountry;
            string homeColor = settings.PlayerColorChoices.homeShirtColor;
            Assert.Equal(DatabaseManager.Instance.GetAllCountries()[1].id, country.id);
            Assert.Equal("Ms. Pixel", settings.PlayerName);
            Assert.Equal(pickers[0].SelectedColor.name, homeColor);

            go.SendMessage("GotoCareerMenu");
            Assert.True(Engine.RunUntil(() => CareerManager.InCareer, 600));
            Assert.Equal(country.id, CareerManager.PlayerData.countryId);
            Assert.Equal("Ms. Pixel", CareerManager.PlayerData.name);
            Assert.Equal(homeColor, CareerManager.PlayerData.Team.homeKitShirt);
        }

        [Fact]
        public void SquadScreenPlacesTheFormationSavesASwapRefusesABannedPlayerAndAutoSortsTheAvailableBest()
        {
            BootMenus();
            CareerFormationMenu squad;
            CareerMenu hub = BuildCareerMenus(out squad);
            hub.SendMessage("OnSquadClick");
            Assert.True(Engine.RunUntil(() => MenuHandler.Instance.CurrentMenu == squad && !MenuHandler.Instance.IsChangingMenu, 120));
            FullTeamData team = TeamManager.Instance.PlayerControlledTeam.Info;
            Func<List<PlayerData>> starters = () => team.Players.FindAll(p => p.DynamicInfo.PitchIndex != EPitchIndex.Benched);
            Action<PlayerData> click = player => TestGame.Field<List<UIFormationRow>>(squad, "m_playerRows").Find(r => r.PlayerInfo == player).SendMessage("OnClick");

            // Another formation: the eleven take its positions.
            FormationSelection.EventOnFormationTypeSelected(EFormationType.T433);
            FormationDataHandler shape = TeamManager.Instance.FormationMappings.CreateHandler(EFormationType.T433);
            List<EFormationPosition> positions = new List<EFormationPosition>();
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
            click(starter);
            squad.m_uiSwapButton.gameObject.SendMessage("OnClick");
            click(subs[0]);
            Assert.Equal(role, subs[0].DynamicInfo.CurrentPosition);
            Assert.Equal(EPitchIndex.Benched, starter.DynamicInfo.PitchIndex);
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
            Assert.True(Engine.RunUntil(() => squad.m_playerRowPanel.alpha >= 1f, 120));
            squad.OnAutoClicked();
            Assert.Equal(EPitchIndex.Benched, injured.DynamicInfo.PitchIndex);
            Assert.Equal(11, starters().Count);
            Assert.All(starters(), p => Assert.False(p.DynamicInfo.IsInjured || p.DynamicInfo.IsBanned));
            Assert.Equal(EFormationPosition.GK, starters().Find(p => p.DynamicInfo.CurrentPosition == EFormationPosition.GK).StartPosition);
        }

        [Fact]
        public void IncidentPopupShowsTheQueuedIncidentsInTurnAndRecordsEachAnswer()
        {
            BootMenus();
            Incident news = Incident.CreateIncident(IncidentData.EIncidentType.GenericTextInfo, IncidentData.EVisualStyle.Newspaper, "News", "Body");
            Incident offer = Incident.CreateIncident(IncidentData.EIncidentType.GenericTextInfo, IncidentData.EVisualStyle.InternalTeamEmail, "Offer", "Body");
            offer.IncidentData.yesNoPrompt = true;
            CareerManager.AddInfoIncident(news);
            CareerManager.AddInfoIncident(offer);

            GameObject go = new GameObject("IncidentPopup");
            go.SetActive(false);
            UIIncidentPopup popup = go.AddComponent<UIIncidentPopup>();
            popup.m_headerLabel = Add<UILabel>(popup.gameObject, "Header");
            popup.m_descriptionLabel = Add<UILabel>(popup.gameObject, "Description");
            popup.m_okButton = new GameObject("Ok");
            popup.m_yesButton = new GameObject("Yes");
            popup.m_noButton = new GameObject("No");
            go.SetActive(true);
            int shown = -1;
            Incident last = null;
            popup.SetOnDone((count, incident) => { shown = count; last = incident; });
            Engine.Run(1);

            Assert.True(UIIncidentPopup.IsShowing);
            Assert.Equal("News", popup.m_headerLabel.text);
            popup.m_okButton.SendMessage("OnClick");
            Assert.Equal("Offer", popup.m_headerLabel.text);
            Assert.True(popup.m_yesButton.activeSelf);
            popup.m_noButton.SendMessage("OnClick");
            Engine.Run(1);

            Assert.Equal(2, shown);
            Assert.Same(offer, last);
            Assert.Equal(IncidentData.EIncidentResponse.POSITIVE, news.IncidentData.incidentResponse);
            Assert.Equal(IncidentData.EIncidentResponse.No, offer.IncidentData.incidentResponse);
            Assert.False(UIIncidentPopup.IsShowing);
            Assert.True(popup == null);
        }

        [Fact]
        public void CompetitionTableSortsByPointsGoalDifferenceAndGoalsWithTheMappingsLines()
        {
            BootMenus();
            new GameObject("ColorSettings").AddComponent<ColorSettings>().LoadSettings(ok => { });
            List<ColorDefinition> colors = ColorSettings.Current.CareerHomeColors;
            UINewCareerSettings.ColorChoices choices = new UINewCareerSettings.ColorChoices { homeShirtColor = colors[0].name, awayShirtColor = colors[1].name };
            CareerManager.NewCareer("Manager", "MyTeam", "manager_m", false, DatabaseManager.Instance.GetAllCountries()[0], choices, -1);
            Competition league = CareerManager.PlayerLeague;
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

            UICompetitionTable table = Add<UICompetitionTable>(null, "Table");
            table.m_leagueHeader = new GameObject("LeagueHeader");
            table.m_cupHeader = new GameObject("CupHeader");
            table.m_uiGrid = Add<UIGrid>(table.gameObject, "Grid");
            table.m_scrollUpArrow = new GameObject("Up");
            table.m_scrollDownArrow = new GameObject("Down");
            UICompetitionTableRowLeague row = Add<UICompetitionTableRowLeague>(null, "Row");
            foreach (string label in new[] { "m_rankLabel", "m_teamLabel", "m_playedLabel", "m_wonLabel", "m_drawnLabel", "m_lostLabel", "m_goalDifferenceLabel", "m_pointsLabel" })
            {
                Set(row, label, Add<UILabel>(row.gameObject, label));
            }
            row.m_background = Add<UISprite>(row.gameObject, "Background");
            row.m_promotionLine = new GameObject("Promotion");
            row.m_relegationLine = new GameObject("Relegation");
            row.m_qualificationLine = new GameObject("Qualification");
            row.m_promotionLine.transform.parent = row.m_relegationLine.transform.parent = row.m_qualificationLine.transform.parent = row.transform;
            table.m_leagueTableRow = row;
            table.SelectedCompetition = league;
            table.RepopulateTable();
            Engine.Run(1);

            List<UICompetitionTableRowLeague> rows = TestGame.Field<List<GameObject>>(table, "m_tableRows").ConvertAll(r => r.GetComponent<UICompetitionTableRowLeague>());
            Assert.Equal(entries.Count, rows.Count);
            Assert.Equal(new[] { "9", "9", "9" }, new[] { rows[0].m_pointsLabel.text, rows[1].m_pointsLabel.text, rows[2].m_pointsLabel.text });
            Assert.Equal(new[] { "4", "4", "3" }, new[] { rows[0].m_goalDifferenceLabel.text, rows[1].m_goalDifferenceLabel.text, rows[2].m_goalDifferenceLabel.text });
            Assert.Equal(CareerTeamDataManager.GetTeam(entries[5].teamId).name, rows[0].m_teamLabel.text);
            for (int rank = 1; rank <= rows.Count; rank++)
            {
                CompetitionPromotionMapping mapping = league.PromotionsFrom.Find(p => (int)p.qualificationTypeId == rank || (int)p.qualificationTypeId == rank - (rows.Count + 1));
                Assert.Equal(mapping != null ? mapping.displayTableLine : CompetitionPromotionMapping.EDisplayTableLine.None, rows[rank - 1].TableLine);
            }
            Assert.Contains(rows, r => r.TableLine != CompetitionPromotionMapping.EDisplayTableLine.None);
        }
    }
}
