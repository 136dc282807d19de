// The menu scene's MenuHandler with its screens as children (its InitializeRoutine sets them up and hides them); it
// starts at the main menu, or at the hub back from a career's match; each menu shown is logged. A screen holds the widgets its code looks up (Wire), the
// scene's buttons (an object with a collider; a UIButtonMessage calls the screen's method) and the row templates and
// popups it copies, kept in an inactive holder out of play.
using System.Collections.Generic;
using Core.Career;
using UnityEngine;

namespace Host
{
    public static partial class SceneBuilders
    {
        // How deep a screen's widgets go (a screen, its components, theirs, ...).
        private const int ScreenDepth = 5;

        static partial void CreateMenus()
        {
            GameObject go = new GameObject("MenuHandler");
            // Kept inactive until every screen is wired, so the MenuHandler wakes with all its
            // screens assigned.
            go.SetActive(false);
            MenuHandler handler = go.AddComponent<MenuHandler>();
            GameObject templates = AddChild(go, "Templates");
            // The inactive holder keeps row and popup templates out of play. Screens copy them.
            templates.SetActive(false);

            MainMenu mainMenu = CreateScreen<MainMenu>(go);
            Wire(mainMenu, ScreenDepth, true);
            // This button targets the handler's object, not the main menu, so GotoTeamSelectMenu
            // is looked up on the handler's components.
            Caption(Button(AddChild(mainMenu.gameObject, "QuickMatchButton"), go, "GotoTeamSelectMenu"), "MenuFormation.QuickMatch");
            Button(AddChild(mainMenu.gameObject, "CareerButton"), mainMenu.gameObject, "GotoCareer");
            handler.m_mainMenu = mainMenu;
            handler.m_teamSelectMenu = CreateTeamSelectMenu(go);
            handler.m_formationMenu = CreateFormationMenu(go);
            handler.m_careerMenuNew = CreateCareerMenuNew(go, templates);
            handler.m_careerMenu = CreateCareerMenu(go, templates);
            // Back from a career's match, the hub.
            handler.m_startAtMenu = CareerManager.InCareer ? (Menu)handler.m_careerMenu : mainMenu;
            handler.m_careerFormationMenu = CreateScreen<CareerFormationMenu>(go);
            handler.m_careerFormationMenu.m_loadingPopup = Template<UIShopLoadingPopup>(templates);
            GameObject auto = Button(AddChild(handler.m_careerFormationMenu.gameObject, "AutoButton"), handler.m_careerFormationMenu.gameObject, "OnAutoClicked");
            handler.m_careerFormationMenu.m_autoButtonLabel = AddChild(auto, "Caption").AddComponent<UILabel>();
            Wire(handler.m_careerFormationMenu, ScreenDepth, true);
            // The shop's screens (SceneBuilders.Shop.cs); the shop is also the hub's.
            handler.m_careerMenu.shopMenu = handler.m_careerShopMenu = CreateCareerShopMenu(go);
            handler.m_careerManagerMenu = CreateCareerManagerMenu(go);
            handler.m_careerSquadMenu = CreateCareerSquadMenu(go);

            new GameObject("BackgroundDimmer").AddComponent<BackgroundDimmer>();   // behind the popups
            // Removing before adding keeps one subscription on the static event. Building the
            // scene again does not log each menu twice, and removing an absent handler does
            // nothing.
            MenuHandler.OnMenuChange -= LogMenuShown;
            MenuHandler.OnMenuChange += LogMenuShown;
            go.SetActive(true);
        }

        private static void LogMenuShown(Menu menu)
        {
            // The name is the screen object's name, the type name from CreateScreen, or the name
            // the shop builders give.
            Debug.Log("Menu shown: " + menu.name);
        }

        // Quick match: a button for each team the static data offers, the two teams shown, next.
        private static TeamSelectMenu CreateTeamSelectMenu(GameObject handler)
        {
            TeamSelectMenu menu = CreateScreen<TeamSelectMenu>(handler);
            List<SelectTeamButton> buttons = new List<SelectTeamButton>();
            // One button per team returned, named Team0, Team1 and so on. No teams leaves an empty
            // array.
            foreach (TeamData team in CareerTeamDataManager.GetTeamsByLeagueRank(1, 1))
            {
                SelectTeamButton button = AddChild(menu.gameObject, "Team" + buttons.Count).AddComponent<SelectTeamButton>();
                // The collider lets taps reach the button.
                button.gameObject.AddComponent<BoxCollider>();
                Wire(button, 1, true);
                buttons.Add(button);
            }
            menu.m_selectTeamButtons = buttons.ToArray();
            Wire(menu, ScreenDepth, true);
            Caption(Button(AddChild(menu.gameObject, "NextButton"), menu.gameObject, "GotoNextMenu"), "Career.Overview.Next");
            return menu;
        }

        // The quick match's line-up; play starts the match.
        private static FormationMenu CreateFormationMenu(GameObject handler)
        {
            FormationMenu menu = CreateScreen<FormationMenu>(handler);
            menu.m_playButton = Button(AddChild(menu.gameObject, "PlayButton"), menu.gameObject, "GotoGame");
            menu.m_playButton.AddComponent<UIButtonScaleOnClick>();
            AddChild(menu.m_playButton, "Sprite").AddComponent<UISprite>();
            AddChild(menu.m_playButton, "Label").AddComponent<UILabel>();
            Wire(menu, ScreenDepth, true);
            return menu;
        }

        // The new career's settings (country, avatar, colours, names); start creates the career.
        private static CareerMenuNew CreateCareerMenuNew(GameObject handler, GameObject templates)
        {
            CareerMenuNew menu = CreateScreen<CareerMenuNew>(handler);
            menu.m_popup = Template<UIShopLoadingPopup>(templates);
            UINewCareerSettings settings = AddChild(menu.gameObject, "Settings").AddComponent<UINewCareerSettings>();
            UIAvatarSelector avatars = AddChild(settings.gameObject, "Avatars").AddComponent<UIAvatarSelector>();
            foreach (bool female in new[] { false, true })
            {
                string sprite = female ? "manager_female_large" : "manager_male_large";
                // Male is added first, then female, so index 0 is the male avatar.
                avatars.m_avatars.Add(new UIAvatarSelector.AvatarMapping { m_button = AddChild(avatars.gameObject, sprite), m_selection = AddChild(avatars.gameObject, "Selected"), m_largeSpriteName = sprite, m_isFemale = female });
            }
            settings.m_avatarSelector = avatars;
            // The division list (a developer's choice that removes itself at the start) fills a list beside it.
            settings.m_divisionStartSelect = AddChild(settings.gameObject, "DivisionSelect").AddComponent<DevDivisionSelectSpin>();
            settings.m_divisionStartSelect.m_parent = AddChild(settings.gameObject, "Divisions").transform;
            settings.m_divisionStartSelect.m_prefab = Template<UILabel>(templates);
            Wire(settings.m_divisionStartSelect, 1, true);
            // One less than ScreenDepth, since the settings sit one level under the screen.
            Wire(settings, ScreenDepth - 1, true);
            // This is used only after the settings are wired, since the name input is one of the
            // widgets looked up there.
            settings.m_playerNameInput.gameObject.AddComponent<BoxCollider>();
            menu.m_careerSettings = settings;
            menu.m_components = new MenuComponent[] { settings };
            Wire(menu, ScreenDepth, true);
            Button(AddChild(menu.gameObject, "StartButton"), menu.gameObject, "GotoCareerMenu");
            return menu;
        }

        // The career hub: overview, standings and fixtures with their tabs, next, the simulation's win/draw/lose, squad,
        // shop, manager and back; the incident popup and the week's standings it shows.
        private static CareerMenu CreateCareerMenu(GameObject handler, GameObject templates)
        {
            CareerMenu hub = CreateScreen<CareerMenu>(handler);
            // The hub's incident prefab and the weekly standings' popup are the same object.
            hub.m_incidentPrefab = Template<UIIncidentPopup>(templates).gameObject;
            UIWeeklyStandings standings = Template<UIWeeklyStandings>(templates);
            standings.m_incidentsPopup = hub.m_incidentPrefab;
            hub.m_newsPrefab = standings.gameObject;
            Caption(standings.m_nextButton, "Career.Overview.Next");
            // A result row's team names take one size.
            standings.m_standingsPrefabObject.m_homeTeamLabel.gameObject.AddComponent<LabelMatchSize>();
            standings.m_standingsPrefabObject.m_awayTeamLabel.gameObject.AddComponent<LabelMatchSize>();
            UICareerTabMenu tabs = AddChild(hub.gameObject, "Tabs").AddComponent<UICareerTabMenu>();
            hub.m_components = new MenuComponent[] { tabs };
            Wire(hub, ScreenDepth, true);
            // The tables are read only after the hub is wired, as they are among its looked-up
            // widgets.
            hub.m_standingsTable.m_tableRowObject = Template<UICompetitionTableRowLeague>(templates).gameObject;
            hub.m_fixturesTable.m_tableRowObject = Template<UILeagueFixturesTableEntry>(templates).gameObject;
            tabs.m_leagueTable = hub.m_standingsTable;
            tabs.m_fixtures = hub.m_fixturesTable;
            foreach (UICareerTabButton.ECareerTabButtonType type in new[] { UICareerTabButton.ECareerTabButtonType.LeagueTable, UICareerTabButton.ECareerTabButtonType.Fixtures })
            {
                UICareerTabButton tab = AddChild(tabs.gameObject, type + "Tab").AddComponent<UICareerTabButton>();
                tab.m_buttonType = type;
                tab.gameObject.AddComponent<BoxCollider>();
                Wire(tab, 1, true);
                tabs.m_tabButtons.Add(tab);
            }
            // Only the first tab, the league table, gets a fixed caption.
            Caption(tabs.m_tabButtons[0].gameObject, "MenuFormation.Standings");

            Button(hub.m_nextButton.gameObject, hub.gameObject, "OnNextClick");
            hub.m_nextButton.gameObject.AddComponent<UISprite>();
            hub.m_nextButtonLabel.gameObject.AddComponent<LocalizedUILabel>().m_localizedKey = "Career.Overview.Next";
            Button(hub.m_shopButton.gameObject, hub.gameObject, "OnShopClick");
            Button(hub.m_managerButton.gameObject, hub.gameObject, "OnManagerClick");
            Button(AddChild(hub.gameObject, "BackButton"), hub.gameObject, "OnBackClick");   // leaves the career
            foreach (string button in new[] { "Squad", "SimulateWin", "SimulateDraw", "SimulateLose" })
            {
                // The calls are OnSquadClick, OnSimulateWin, OnSimulateDraw and OnSimulateLose.
                // Only Squad takes the Click suffix.
                Button(AddChild(hub.gameObject, button + "Button"), hub.gameObject, "On" + button + (button == "Squad" ? "Click" : ""));
            }
            return hub;
        }

        private static T CreateScreen<T>(GameObject handler) where T : Menu
        {
            // The object is named after the type, such as "MainMenu", which is what the menu log
            // prints.
            return AddChild(handler, typeof(T).Name).AddComponent<T>();
        }

        // A row or popup the screens copy, with its widgets, out of play.
        private static T Template<T>(GameObject templates) where T : MonoBehaviour
        {
            T template = AddChild(templates, typeof(T).Name).AddComponent<T>();
            Wire(template, ScreenDepth - 1, true);
            return template;
        }

        // A scene's button: a tap calls the target's method.
        private static GameObject Button(GameObject button, GameObject target, string function)
        {
            // A button that already has a collider keeps it instead of getting a second one.
            if (button.GetComponent<Collider>() == null)
            {
                button.AddComponent<BoxCollider>();
            }
            UIButtonMessage message = button.AddComponent<UIButtonMessage>();
            message.target = target;
            message.functionName = function;
            return button;
        }

        // A fixed caption, in the player's language.
        private static void Caption(GameObject button, string key)
        {
            // Each call adds a new Caption child, so captioning a button twice shows two labels.
            AddChild(button, "Caption").AddComponent<LocalizedUILabel>().m_localizedKey = key;
        }
    }
}
