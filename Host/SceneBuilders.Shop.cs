// The career's shop, manager and squad screens of the menu scene, children of the MenuHandler (its InitializeRoutine
// sets them up and hides them). Each is built inactive and woken whole, as a scene's objects are.
using Core.Career;
using UnityEngine;

namespace Host
{
    public static partial class SceneBuilders
    {
        // The shop: its Shop, the loading popup the pages share, the pages in the order of their tabs (the Goto
        // indices the game uses: cash 0, coach 1, energy 2, players 3) and the tab bar, each tab captioned with its
        // page's title; its back button (to the hub). The pages hide with the menu.
        public static CareerShopMenu CreateCareerShopMenu(GameObject parent)
        {
            GameObject go = AddChild(parent, "CareerShopMenu");
            // Built inactive and woken at the end, so every component wakes with its references
            // set.
            go.SetActive(false);
            CareerShopMenu menu = go.AddComponent<CareerShopMenu>();
            menu.m_shop = AddChild(go, "Shop").AddComponent<Shop>();

            UIShopLoadingPopup popup = AddChild(go, "ShopLoadingPopup").AddComponent<UIShopLoadingPopup>();
            // The buttons below are read only after the popup is wired, as they are among its
            // looked-up widgets.
            Wire(popup, 1);
            foreach (GameObject button in new[] { popup.m_okButton, popup.m_cancelButton, popup.m_backArrowButton, popup.m_largeMiddleShopLink })
            {
                button.AddComponent<BoxCollider>();
            }
            popup.m_largeMiddleShopLink.AddComponent<ShopLinkButton>();   // to the cash page
            // Hidden until a page shows it.
            popup.gameObject.SetActive(false);

            menu.m_cashShop = AddChild(go, "CashShop").AddComponent<UICashShopComponent>();
            WireShopPage(menu.m_cashShop, menu, popup);
            menu.m_coachShop = AddChild(go, "CoachShop").AddComponent<UICoachShopComponent>();
            WireShopPage(menu.m_coachShop, menu, popup);
            menu.m_energyShop = AddChild(go, "EnergyShop").AddComponent<UIEnergyShopComponent>();
            menu.m_energyShop.m_energyBar = CreateEnergyBar(menu.m_energyShop.gameObject);
            EnergyItemButton energyButton = AddChild(menu.m_energyShop.gameObject, "EnergyItemButton").AddComponent<EnergyItemButton>();
            // The item button has its own energy bar, separate from the page's.
            energyButton.m_energyBar = CreateEnergyBar(energyButton.gameObject);
            Wire(energyButton, 1);
            menu.m_energyShop.m_energyItemButton = energyButton;
            // The page matches its item names' sizes.
            WireShopPage(menu.m_energyShop, menu, popup).m_energyItemLabel.gameObject.AddComponent<LabelMatchSize>();
            menu.m_playerShop = AddChild(go, "PlayersShop").AddComponent<UIPlayersShopComponent>();
            Wire(menu.m_playerShop, 1);
            // The players page's row template gets a plain label, not a typed row built by
            // WireShopPage.
            menu.m_playerShop.m_tableRowObject.AddComponent<UILabel>();
            // The order is the Goto indices: cash 0, coach 1, energy 2, players 3. The tab loop
            // pairs it with the titles by position.
            menu.m_extraHideComponents = new MenuComponent[] { menu.m_cashShop, menu.m_coachShop, menu.m_energyShop, menu.m_playerShop };

            menu.m_shopTabBar = AddChild(go, "ShopTabBar").AddComponent<UIShopTabBar>();
            string[] titles = { "Career.Shop.Cash.Title", "Career.Shop.Coach.Title", "Career.Shop.Energy.Title", "Career.Shop.Players.Title" };
            // Titles and pages must have the same count and order, or a tab gets the wrong title
            // or the index runs past the pages.
            for (int i = 0; i < titles.Length; i++)
            {
                // Named after the page's object, such as "CashShopTab".
                ShopButton tab = AddChild(menu.m_shopTabBar.gameObject, menu.m_extraHideComponents[i].name + "Tab").AddComponent<ShopButton>();
                tab.gameObject.AddComponent<BoxCollider>();
                tab.m_shopMenu = menu;
                tab.m_shopMenuComponent = menu.m_extraHideComponents[i];
                Wire(tab, 1);
                tab.m_buttonLabel.gameObject.AddComponent<LocalizedUILabel>().m_localizedKey = titles[i];
                menu.m_shopTabBar.m_shopButtons.Add(tab);
            }
            Wire(menu.m_shopTabBar, 1);
            // The menu is wired last, after all its children exist.
            Wire(menu, 1);
            Button(AddChild(go, "BackButton"), go, "OnBackClick");
            go.SetActive(true);
            return menu;
        }

        // A page selling through the shop, the popup telling how it went; its row template (each row a button) is
        // copied for each item.
        private static TRow WireShopPage<TItem, TRow>(UIShopComponentBase<TItem, TRow> page, CareerShopMenu menu, UIShopLoadingPopup popup) where TRow : ShopItemRowBase<TItem>
        {
            page.m_shop = menu.m_shop;
            page.m_shopPopup = popup;
            Wire(page, 1);
            page.m_buyButton.AddComponent<BoxCollider>();
            // Each copied row is tappable, because the template carries the collider.
            page.m_tableRowObject.AddComponent<BoxCollider>();
            TRow row = page.m_tableRowObject.AddComponent<TRow>();
            Wire(row, 1);
            return row;
        }

        private static UIEnergyBar CreateEnergyBar(GameObject parent)
        {
            GameObject bar = AddChild(parent, "EnergyBar");
            bar.AddComponent<UISprite>();
            return bar.AddComponent<UIEnergyBar>();
        }

        // The manager's screen: a tab of the country's competitions (a spin through them and the selected one's
        // table), a tab of the manager's statistics; its back button (to the hub).
        public static CareerManagerMenu CreateCareerManagerMenu(GameObject parent)
        {
            GameObject go = AddChild(parent, "CareerManagerMenu");
            go.SetActive(false);
            CareerManagerMenu menu = go.AddComponent<CareerManagerMenu>();
            GameObject competitions = AddChild(go, "Competitions");

            UICompetitionTable table = AddChild(competitions, "CompetitionTable").AddComponent<UICompetitionTable>();
            table.m_leagueTableRow = AddChild(table.gameObject, "LeagueRow").AddComponent<UICompetitionTableRowLeague>();
            Wire(table.m_leagueTableRow, 1);
            // The league row is the table's row template. The cup row is kept hidden.
            table.m_tableRowObject = table.m_leagueTableRow.gameObject;
            table.m_cupTableRow = AddChild(table.gameObject, "CupRow").AddComponent<UICompetitionTableRowCup>();
            Wire(table.m_cupTableRow, 1);
            table.m_cupTableRow.gameObject.SetActive(false);
            // A cup round's heading, with the button that shows a round played earlier.
            table.m_cupTableHeaderRow = AddChild(table.gameObject, "CupHeaderRow");
            AddChild(table.m_cupTableHeaderRow, "Label").AddComponent<UILabel>();
            GameObject show = AddChild(table.m_cupTableHeaderRow, "Show");
            show.AddComponent<BoxCollider>();
            show.AddComponent<UIButton>();
            // The show button and the cup header stay hidden until a cup round needs them.
            show.SetActive(false);
            table.m_cupTableHeaderRow.SetActive(false);
            Wire(table, 1);

            // The spin's item: a label under its first child.
            UICompetitionSpinSelect spin = AddChild(competitions, "CompetitionSpin").AddComponent<UICompetitionSpinSelect>();
            spin.m_table = table;
            spin.m_prefab = AddChild(competitions, "CompetitionItem");
            AddChild(spin.m_prefab, "Label").AddComponent<UILabel>();
            // The item template is hidden; the spin copies it.
            spin.m_prefab.SetActive(false);
            Wire(spin, 1);
            // The next and previous buttons are read only after the spin is wired.
            spin.m_nextButton.AddComponent<BoxCollider>();
            spin.m_prevButton.AddComponent<BoxCollider>();
            menu.competitionSpinSelect = spin;
            menu.m_components = new MenuComponent[] { spin };

            menu.m_statistics = AddChild(go, "Statistics").AddComponent<UIStatistics>();
            Wire(menu.m_statistics, 1);
            // The tab bar holds only tabs.
            menu.m_tabMenu = AddChild(go, "Tabs").AddComponent<UITabMenuBase>();
            foreach (GameObject target in new[] { competitions, menu.m_statistics.gameObject })
            {
                GameObject tab = AddChild(menu.m_tabMenu.gameObject, target.name + "Tab");
                tab.AddComponent<BoxCollider>();
                // Each tab targets one page: the competitions group or the statistics.
                tab.AddComponent<UITabBase>().m_target = target;
            }
            Wire(menu, 1);
            Button(AddChild(go, "BackButton"), go, "OnBackClick");
            go.SetActive(true);
            return menu;
        }

        // The squad's screen holds no widget its code looks up, only its back button.
        public static CareerSquadMenu CreateCareerSquadMenu(GameObject parent)
        {
            CareerSquadMenu menu = AddChild(parent, "CareerSquadMenu").AddComponent<CareerSquadMenu>();
            // Depth 0 looks up nothing below the screen itself.
            Wire(menu, 0);
            Button(AddChild(menu.gameObject, "BackButton"), menu.gameObject, "OnBackClick");
            return menu;
        }
    }
}
