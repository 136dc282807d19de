using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ShopTests
    {
        // The menu scene with its databases and a new career whose manager holds the given money.
        private static void Boot(int money)
        {
            TestGame.Reset();
            Host.SceneBuilders.BuildMenus();
            Engine.Step();
            new GameObject("Settings").AddComponent<GameSettings>();
            DatabaseManager db = DatabaseManager.Instance;
            CountryData country = db.GetAllCountries()[0];
            CareerManager.NewCareer("Mr. Pixel", "Test FC", "", false, country, default, db.GetLowestCompetition(country.id).id);
            CareerManager.PlayerData.ManagerData.money = money;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go;
        }

        // A shop page as the career shop menu holds it: the Shop, the popup, the buy button and a row to copy.
        private static T BuildPage<T, TRow>() where T : MenuComponent where TRow : Component
        {
            GameObject menu = new GameObject("CareerShopMenu");
            Shop shop = Child(menu, "Shop").AddComponent<Shop>();

            GameObject popupObject = Child(menu, "Popup");
            popupObject.SetActive(false);
            UIShopLoadingPopup popup = popupObject.AddComponent<UIShopLoadingPopup>();
            popup.m_titleLabel = Child(popupObject, "Title").AddComponent<UILabel>();
            popup.m_messageLabel = Child(popupObject, "Message").AddComponent<UILabel>();
            popup.m_okButton = Child(popupObject, "Ok");
            popup.m_cancelButton = Child(popupObject, "Cancel");
            popup.m_backArrowButton = Child(popupObject, "Back");
            popup.m_largeMiddleShopLink = Child(popupObject, "ShopLink");

            GameObject pageObject = Child(menu, typeof(T).Name);
            pageObject.SetActive(false);
            T page = pageObject.AddComponent<T>();
            dynamic table = page;
            table.m_shop = shop;
            table.m_shopPopup = popup;
            table.m_buyButton = Child(pageObject, "Buy");
            table.m_loadingLabel = Child(pageObject, "Loading").AddComponent<UILabel>();
            table.m_descriptionLabel = Child(pageObject, "Description").AddComponent<UILabel>();
            table.m_uiGrid = Child(pageObject, "Grid").AddComponent<UIGrid>();
            table.m_scrollUpArrow = Child(pageObject, "Up");
            table.m_scrollDownArrow = Child(pageObject, "Down");
            GameObject row = Child(pageObject, "Row");
            row.AddComponent<TRow>();
            table.m_tableRowObject = row;
            return page;
        }

        private static List<TRow> Rows<TRow>(MenuComponent page) where TRow : Component
        {
            return page.GetComponentsInChildren<TRow>().Where(r => r.gameObject.name != "Row").ToList();
        }

        private static void Tap(GameObject button)
        {
            button.SendMessage("OnClick");
            Engine.Run(3);
        }

        private static UIEnergyBar EnergyBar(GameObject parent)
        {
            GameObject bar = Child(parent, "EnergyBar");
            bar.AddComponent<UISprite>();
            return bar.AddComponent<UIEnergyBar>();
        }

        private static UIEnergyShopComponent BuildEnergyPage(out EnergyItemButton itemButton)
        {
            UIEnergyShopComponent page = BuildPage<UIEnergyShopComponent, EnergyItemRow>();
            page.m_energyBar = EnergyBar(page.gameObject);
            page.m_tableRowObject.GetComponent<EnergyItemRow>().m_energyItemLabel = Child(page.m_tableRowObject, "Label").AddComponent<UILabel>();
            GameObject buttonObject = new GameObject("EnergyItemButton");
            buttonObject.SetActive(false);
            buttonObject.AddComponent<UIWidget>();
            buttonObject.AddComponent<UIButton>();
            itemButton = buttonObject.AddComponent<EnergyItemButton>();
            itemButton.m_iconSprite = Child(buttonObject, "Icon").AddComponent<UISprite>();
            itemButton.m_countLabel = Child(buttonObject, "Count").AddComponent<UILabel>();
            itemButton.m_energyBar = EnergyBar(buttonObject);
            buttonObject.SetActive(true);
            page.m_energyItemButton = itemButton;
            return page;
        }

        [Fact]
        public void CoachIsHiredWithGameMoney()
        {
            Boot(20000);
            UICoachShopComponent page = BuildPage<UICoachShopComponent, StaffItemRow>();
            page.ShowInstant();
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
        }

        [Fact]
        public void EnergyItemIsBoughtAndUsed()
        {
            Boot(5000);
            EnergyItemButton itemButton;
            UIEnergyShopComponent page = BuildEnergyPage(out itemButton);
            page.ShowInstant();
            Engine.RunUntil(() => page.m_shop.CurrentState == EShopState.ReadyToUse && Rows<EnergyItemRow>(page).Count == DatabaseManager.Instance.GetEnergyShopItems().Count, 120);

            Tap(Rows<EnergyItemRow>(page).First(r => r.RowItem.id == 1).gameObject);
            Tap(page.m_buyButton);
            CareerPlayerData career = CareerManager.PlayerData;
            Assert.Equal(1, career.FindInventoryItem(1).count);
            Assert.Equal(3000, career.ManagerData.money);

            // The formation menu's energy button uses the item selected in the shop.
            career.Team.DecreaseTeamEnergy(0.5f);
            for (int i = 0; i <= (int)EPitchIndex.GoalKeeper; i++)
            {
                career.Team.Players[i].DynamicInfo.PitchIndex = (EPitchIndex)i;   // the line-up the formation menu shows
            }
            float energy = career.Team.GetTeamStart11EnergyLevel();
            itemButton.UseItem();
            Assert.True(career.Team.GetTeamStart11EnergyLevel() > energy);
            Assert.Null(career.FindInventoryItem(1));
        }

        [Fact]
        public void RealMoneyPackIsGrantedOnlyWhenPaid()
        {
            Boot(5000);
            GoogleIAB.Catalogue["cash_small"] = new GoogleSkuInfo { productId = "cash_small", title = "Bag of cash", description = "", price = "$1.99", priceCurrencyCode = "USD" };
            UICashShopComponent page = BuildPage<UICashShopComponent, ShopItemRowBase<CashShopItem>>();
            page.ShowInstant();
            Engine.RunUntil(() => Rows<ShopItemRowBase<CashShopItem>>(page).Count > 0, 120);
            ShopItemRowBase<CashShopItem> pack = Rows<ShopItemRowBase<CashShopItem>>(page).First(r => r.RowItem.Identifier == "cash_small");
            Assert.Equal("$1.99", pack.RowItem.IAPProductDesc.Price);

            // Unpaid: refused, nothing granted or stored.
            CareerPlayerData career = CareerManager.PlayerData;
            List<IAPTransaction> stored = null;
            Tap(pack.gameObject);
            Tap(page.m_buyButton);
            Engine.RunUntil(() => page.m_shop.CurrentState == EShopState.ReadyToUse, 60);
            Assert.Equal("The purchase failed.", page.m_shopPopup.m_messageLabel.text);
            Assert.Equal(5000, career.ManagerData.money);
            page.m_shop.GetStoredPurchaseHistory(t => stored = t);
            Assert.Empty(stored);

            // Paid: granted once and the transaction stored.
            GoogleIAB.PaysPurchases = true;
            Tap(pack.gameObject);
            Tap(page.m_buyButton);
            Engine.Run(60);
            Assert.Equal(5000 + pack.RowItem.amount, career.ManagerData.money);
            page.m_shop.GetStoredPurchaseHistory(t => stored = t);
            IAPTransaction transaction = Assert.Single(stored);
            Assert.Equal("cash_small", transaction.ProductID);
            Assert.Contains(transaction.TransactionIdentifier, System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "ShopSaves.sav")));
        }
    }
}
