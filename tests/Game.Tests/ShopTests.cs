/*
 * Drives the career shop and manager screens through the menu scene that Program.Start builds.
 * Boot starts the program, shows the main menu, creates a new career and then sets the manager's
 * money. OpenShop selects a shop page and shows the shop menu. Tap clicks a button and runs three
 * frames so the menu can react before the test asserts. Money assertions are exact, so each test's
 * expected amounts follow from the money Boot sets and the prices of the items it buys.
 */
using Core.Career;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ShopTests
    {
        // The menu scene as Program.Start builds it and a new career whose manager holds the given money.
        private static void Boot(int money)
        {
            TestGame.Reset();
            Host.Program.Start(Application.persistentDataPath);
            Host.Program.ShowMenu(MenuHandler.Instance.m_mainMenu);
            DatabaseManager db = DatabaseManager.Instance;
            // The first country in the database and its lowest competition give the new career's
            // league.
            CountryData country = db.GetAllCountries()[0];
            CareerManager.NewCareer("Mr. Pixel", "Test FC", "", false, country, default, db.GetLowestCompetition(country.id).id);
            // The money is set after NewCareer, so the test controls the starting balance whatever
            // the career begins with.
            CareerManager.PlayerData.ManagerData.money = money;
        }

        // The shop shown at the page of the given index, as the hub's shop button and the incidents open it.
        private static T OpenShop<T>(int index) where T : MenuComponent
        {
            // The page is selected before the menu is shown. In these tests index 0 is the cash
            // page and index 1 is the coach page.
            MenuHandler.Instance.GotoCareerShopMenu(index);
            Host.Program.ShowMenu(MenuHandler.Instance.m_careerShopMenu);
            // Returns the first component of the requested page type found under the shop menu.
            return MenuHandler.Instance.m_careerShopMenu.GetComponentInChildren<T>();
        }

        // The rows shown (the template is hidden).
        private static List<TRow> Rows<TRow>(MenuComponent page) where TRow : Component
        {
            // GetComponentsInChildren without includeInactive skips inactive objects, which is why
            // the hidden template row is not counted.
            return page.GetComponentsInChildren<TRow>().ToList();
        }

        private static void Tap(GameObject button)
        {
            button.SendMessage("OnClick");
            // Three frames let the click take effect before the caller asserts.
            Engine.Run(3);
        }

        [Fact]
        public void CoachIsHiredWithGameMoneyAndBackGoesToTheHub()
        {
            Boot(20000);
            UICoachShopComponent page = OpenShop<UICoachShopComponent>(1);
            // Rows are filled over several frames. The test waits up to 60 frames for the first
            // rows, then three more frames so the whole list is in place before it is counted.
            Engine.RunUntil(() => Rows<StaffItemRow>(page).Count > 0, 60);
            Engine.Run(3);
            Assert.Equal(DatabaseManager.Instance.GetCoachShopItems().Count(), Rows<StaffItemRow>(page).Count);
            UIShopLoadingPopup popup = page.m_shopPopup;

            // Affordable: hired, paid for and saved; the table lists it no more.
            Tap(Rows<StaffItemRow>(page).First(r => r.RowItem.id == 1).gameObject);
            Tap(page.m_buyButton);
            CareerPlayerData career = CareerManager.PlayerData;
            Assert.Equal(1, career.SkillsCoach.CoachData.coachDBId);
            Assert.Equal(10000, career.ManagerData.money);
            // The balance is also read from the dynamic database, so the purchase was saved and
            // not only changed in memory.
            Assert.Equal(10000, DatabaseManager.Instance.m_dynamicDatabase.Query<ManagerData>("SELECT * FROM ManagerData")[0].money);
            Assert.DoesNotContain(Rows<StaffItemRow>(page), r => r.RowItem.id == 1);

            // Too dear: refused with the popup.
            Tap(Rows<StaffItemRow>(page).First(r => r.RowItem.id == 6).gameObject);
            Tap(page.m_buyButton);
            Assert.Equal("You can't afford this coach.", popup.m_messageLabel.text);
            Assert.Null(career.FitnessCoach);
            Assert.Equal(10000, career.ManagerData.money);

            // Another skills coach replaces the hired one only once the manager agrees.
            Tap(Rows<StaffItemRow>(page).First(r => r.RowItem.id == 3).gameObject);
            Tap(page.m_buyButton);
            Assert.EndsWith("Replace him?", popup.m_messageLabel.text);
            Assert.Equal(1, career.SkillsCoach.CoachData.coachDBId);
            Tap(popup.m_okButton);
            Assert.Equal(3, career.SkillsCoach.CoachData.coachDBId);
            Assert.Equal(0, career.ManagerData.money);

            // Back: the hub.
            Host.Program.Tap(MenuHandler.Instance.m_careerShopMenu, "BackButton");
            Assert.True(Host.Program.ShowMenu(MenuHandler.Instance.m_careerMenu));
        }

        [Fact]
        public void EnergyItemIsBoughtAndUsed()
        {
            // Item 1 costs 2000: the balance goes from 5000 to 3000 after one purchase.
            Boot(5000);
            OpenShop<UICashShopComponent>(0);
            // The tab bar's third button switches to the energy page.
            Tap(MenuHandler.Instance.m_careerShopMenu.m_shopTabBar.m_shopButtons[2].gameObject);
            UIEnergyShopComponent page = MenuHandler.Instance.m_careerShopMenu.GetComponentInChildren<UIEnergyShopComponent>();
            EnergyItemButton itemButton = page.m_energyItemButton;
            // Waits up to 120 frames until the shop reports ReadyToUse and every energy item in
            // the database has a row.
            Engine.RunUntil(() => page.m_shop.CurrentState == EShopState.ReadyToUse && Rows<EnergyItemRow>(page).Count == DatabaseManager.Instance.GetEnergyShopItems().Count, 120);

            EnergyItemRow row = Rows<EnergyItemRow>(page).First(r => r.RowItem.id == 1);
            Tap(row.gameObject);
            Tap(page.m_buyButton);
            CareerPlayerData career = CareerManager.PlayerData;
            Assert.Equal(1, career.FindInventoryItem(1).count);
            Assert.Equal(3000, career.ManagerData.money);

            // The page's energy button (its tap calls UseItem) uses the item selected; the row's count follows.
            career.Team.DecreaseTeamEnergy(0.5f);
            // Each pitch index from the first up to GoalKeeper is given to the player at the same
            // position in the list, so GetTeamStart11EnergyLevel has a starting eleven to measure.
            for (int i = 0; i <= (int)EPitchIndex.GoalKeeper; i++)
            {
                career.Team.Players[i].DynamicInfo.PitchIndex = (EPitchIndex)i;   // the line-up the formation menu shows
            }
            float energy = career.Team.GetTeamStart11EnergyLevel();
            // The selected row is item 1, held once. After it is used, the inventory has no entry
            // for it and the row's label reads 0.
            itemButton.UseItem();
            Assert.True(career.Team.GetTeamStart11EnergyLevel() > energy);
            Assert.Null(career.FindInventoryItem(1));
            Assert.Equal("0", row.m_numberHeldLabel.text);
        }

        [Fact]
        public void RealMoneyPackIsGrantedOnlyWhenPaid()
        {
            Boot(5000);
            // Adds the product to GoogleIAB's catalogue, so the cash shop can show its store price
            // on the row.
            GoogleIAB.Catalogue["cash_small"] = new GoogleSkuInfo { productId = "cash_small", title = "Bag of cash", description = "", price = "$1.99", priceCurrencyCode = "USD" };
            UICashShopComponent page = OpenShop<UICashShopComponent>(0);
            // The generic row base matches any cash row, whatever its concrete row type.
            Engine.RunUntil(() => Rows<ShopItemRowBase<CashShopItem>>(page).Count > 0, 120);
            ShopItemRowBase<CashShopItem> pack = Rows<ShopItemRowBase<CashShopItem>>(page).First(r => r.RowItem.Identifier == "cash_small");
            Assert.Equal("$1.99", pack.RowItem.IAPProductDesc.Price);

            // Unpaid: refused, nothing granted or stored.
            CareerPlayerData career = CareerManager.PlayerData;
            List<IAPTransaction> stored = null;
            Tap(pack.gameObject);
            Tap(page.m_buyButton);
            // Waits for the failed purchase to bring the shop back to ReadyToUse before the popup
            // and balance are checked.
            Engine.RunUntil(() => page.m_shop.CurrentState == EShopState.ReadyToUse, 60);
            Assert.Equal("The purchase failed.", page.m_shopPopup.m_messageLabel.text);
            Assert.Equal(5000, career.ManagerData.money);
            page.m_shop.GetStoredPurchaseHistory(t => stored = t);
            Assert.Empty(stored);

            // Paid: granted once and the transaction stored.
            GoogleIAB.PaysPurchases = true;
            Tap(pack.gameObject);
            Tap(page.m_buyButton);
            // A fixed 60 frames for the paid purchase to finish, because no state is polled here.
            Engine.Run(60);
            // The pack is granted exactly once: the balance rises by exactly its amount.
            Assert.Equal(5000 + pack.RowItem.amount, career.ManagerData.money);
            page.m_shop.GetStoredPurchaseHistory(t => stored = t);
            IAPTransaction transaction = Assert.Single(stored);
            Assert.Equal("cash_small", transaction.ProductID);
            // The transaction identifier also appears in ShopSaves.sav under persistentDataPath,
            // so the stored purchase reached the file.
            Assert.Contains(transaction.TransactionIdentifier, System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "ShopSaves.sav")));
        }

        [Fact]
        public void ManagerScreenShowsThePlayersLeagueTableAndGoesBackToTheHub()
        {
            // This screen needs no money.
            Boot(0);
            MenuHandler.Instance.GotoCareerManagerMenu();
            CareerManagerMenu menu = MenuHandler.Instance.m_careerManagerMenu;
            Host.Program.ShowMenu(menu);
            UICompetitionTableRowLeague[] rows = menu.GetComponentsInChildren<UICompetitionTableRowLeague>();
            // There is one row for each standings entry of the first team pool in the player's
            // league.
            Assert.Equal(CareerManager.PlayerLeague.TeamPools[0].Standings.StandingsEntries.Count, rows.Length);
            Assert.Contains(rows, r => r.m_teamLabel.text == "Test FC");

            Host.Program.Tap(menu, "BackButton");
            Assert.True(Host.Program.ShowMenu(MenuHandler.Instance.m_careerMenu));
        }
    }
}
