/*
 * Runs the career shop page that sells energy items, and shows the team's energy bar next to the
 * list. Items without a store identifier are listed at once. Store items are added only after the
 * store becomes ready, each row showing how many the player holds. While the page is visible it
 * listens to the energy item button, so held counts follow item use. After the rows exist, Update
 * makes the labels match the smallest label height. Buying adds the item to inventory, charging
 * in-game money unless the item was paid through the store.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIEnergyShopComponent : UIShopComponentBase<EnergyShopItem, EnergyItemRow>, IShopComponent
{
    public UIEnergyBar m_energyBar;

    /// <summary>
    /// Rows built by the populate routine, used by Update to match label sizes.
    /// </summary>
    private List<EnergyItemRow> m_energyRows = new List<EnergyItemRow>();

    public EnergyItemButton m_energyItemButton;

    private int m_shopIndex = 0;

    protected override void OnPreShow()
    {
        base.OnPreShow();

        InitializeShop();

        m_energyBar.gameObject.SetActive(true);
        // Animates the bar from 0 up to the starting eleven's current energy level.
        m_energyBar.SetLevel(0, CareerManager.PlayerData.Team.GetTeamStart11EnergyLevel(), false);
        m_energyBar.Play(()=> 
        { });
        m_descriptionLabel.gameObject.SetActive(false);

        // Makes Update redo the label-size matching for this showing.
        m_resizeDone = false;

        // Keep the held counts in the rows up to date when items are used.
        m_energyItemButton.OnItemUse += OnEnergyItemUse;
    }

    protected override void OnPreHide()
    {
        base.OnPreHide();
        m_buyButton.SetActive(true);
        m_energyBar.gameObject.SetActive(false);

        // Unsubscribing here balances the subscription in OnPreShow, so repeated showings do not
        // stack handlers.
        m_energyItemButton.OnItemUse -= OnEnergyItemUse;
    }

    #region Spawning
    protected override bool UsePopulateTableRoutine
    {
        get
        {
            return true;
        }
    }

    protected override IEnumerable<EnergyShopItem> GetDataSource()
    {
        return DatabaseManager.Instance.GetEnergyShopItems(false);
    }

    /// <summary>
    /// Splits the source: rows for items without an identifier are built immediately. Store items
    /// wait until the store is ready, so their product can be attached first. Held counts come from
    /// inventory, and are 0 when the player has none.
    /// </summary>
    protected override IEnumerator PopulateTableRoutine(IEnumerable<EnergyShopItem> dataSource)
    {
        CareerPlayerData careerData = CareerManager.PlayerData;
        List<EnergyShopItem> realCashItems = new List<EnergyShopItem>();
        foreach (EnergyShopItem item in dataSource)
        {
            if (item.HasIndetifier)
            {
                realCashItems.Add(item);
            }
            else
            {
                EnergyItemRow row = CreateRow(item);
                InventoryItemData itemData = careerData.FindInventoryItem(item.id);
                row.SetNumberHeld(itemData == null ? 0 : itemData.count);

                m_energyRows.Add(row);
            }
        }

        // If the store is not ready, completion is signalled with only the in-game rows present,
        // then signalled again once the store rows are added.
        if (m_shop.CurrentState != EShopState.ReadyToUse)
        {
            OnPopulateDone();
        }

        while (m_shop.CurrentState != EShopState.ReadyToUse)
        {
            yield return new WaitForEndOfFrame();
        }

        foreach (EnergyShopItem item in realCashItems)
        {
            item.SetIAPProduct(m_shop.GetProduct(item.Identifier));
            EnergyItemRow row = CreateRow(item);
            InventoryItemData itemData = careerData.FindInventoryItem(item.id);
            row.SetNumberHeld(itemData == null ? 0 : itemData.count);

            m_energyRows.Add(row);
        }

        OnPopulateDone();
    }

    private bool m_resizeDone = false;
    /// <summary>
    /// Once per showing, finds the row whose label has the smallest printed height. Every other
    /// row's LabelMatchSize then follows that label. For heights 40, 32 and 36, the second row wins
    /// and the other two match it. Ties keep the earlier row.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        if (m_resizeDone || m_energyRows.Count == 0)
            return;

        EnergyItemRow smallestSizeRow = m_energyRows[0];
        float currSize = smallestSizeRow.m_energyItemLabel.printedSize.y;
        
        // With only one row, nothing is linked and m_resizeDone stays false, so this check repeats
        // each frame.
        bool doSizing = m_energyRows.Count > 1;

        for (int i = 1; i < m_energyRows.Count; i++)
        {
            EnergyItemRow energyRow = m_energyRows[i];
            float size = energyRow.m_energyItemLabel.printedSize.y;
            if (size < currSize)
            {
                doSizing = true;
                smallestSizeRow = energyRow;
                currSize = smallestSizeRow.m_energyItemLabel.printedSize.y;
            }
        }

        if (doSizing)
        {
            foreach (EnergyItemRow energyRow in m_energyRows)
            {
                if (smallestSizeRow != energyRow)
                {
                    energyRow.m_energyItemLabel.GetComponent<LabelMatchSize>().m_matchLabel = smallestSizeRow.m_energyItemLabel;
                }
            }

            m_resizeDone = true;
        }
    }
    #endregion

    #region Purchase

    protected override void OnBuyButtonClicked(GameObject button)
    {
        if (m_activeRow != null)
        {
            if (m_activeRow.RowItem.IAPProductDesc != null)
            {
                ShowRealMoneyPromt();
            }
            else if (m_activeRow.RowItem.IsOffline)
            {
                m_shopPopup.InitializeAndShow(LanguageManager.Instance.GetTextValue("Career.Shop.Coach.Popup.Title"), LanguageManager.Instance.GetTextValue("Career.Shop.Coach.Offline"), true);
            }
            else
            {
                ShowIngameMoneyPromt();
            }
        }
    }

    /// <summary>
    /// Also passes the selected item to the energy item button, so the button reflects the current
    /// choice.
    /// </summary>
    protected override void OnRowSelected(ShopItemRowBase<EnergyShopItem> uiRow, EnergyShopItem itemRow)
    {
        base.OnRowSelected(uiRow, itemRow);
        m_energyItemButton.SelectItem(itemRow);
    }

    /// <summary>
    /// In-game items are bought straight away, without confirmation, once money covers the row
    /// cost.
    /// </summary>
    private void ShowIngameMoneyPromt()
    {
        if (m_activeRow != null)
        {
            if (CareerManager.PlayerData.ManagerData.money < m_activeRow.GetCost())
            {
                m_shopPopup.ChangeMessage(LanguageManager.Instance.GetTextValue("Career.Shop.Energy.Popup.Title"),
                                             LanguageManager.Instance.GetTextValue("Career.Shop.Energy.Popup.CannotAfford"), 
                                             true);
                m_shopPopup.ActivateShopLink();
            }
            else
            {
                BuyItem(false);
            }
        }
    }

    /// <summary>
    /// Asks for confirmation showing the item name and store price. Cancelling only closes the
    /// popup and leaves the row selected.
    /// </summary>
    private void ShowRealMoneyPromt()
    {
        CareerPlayerData careerData = CareerManager.PlayerData;
        
        string label = LanguageManager.Instance.GetTextValue("Career.Shop.Energy.Popup.AreYouSureFormat");
        m_shopPopup.InitializeAndShow(LanguageManager.Instance.GetTextValue("Career.Shop.Energy.Popup.Title"),
                        string.Format(label, m_activeRow.RowItem.itemName, m_activeRow.RowItem.IAPProductDesc.Price), 
                        true, 
                        () =>
                        {
                            BuyRealMoneyItem();
                        },
                        true,
                        () =>
                        {
                            m_shopPopup.Close();
                        });
        m_shopPopup.SetAutoClose(false, LanguageManager.Instance.GetTextValue("Career.Shop.Popup.PleaseWait"));
    }

    /// <summary>
    /// On a successful store purchase the item is granted as free and ads are disabled. The popup
    /// is then closed, which dismisses the completion message BuyItem just showed.
    /// </summary>
    private void BuyRealMoneyItem()
    {
        m_shopPopup.ChangeMessage(LanguageManager.Instance.GetTextValue("Career.Shop.Energy.Popup.Title"), 
                                     LanguageManager.Instance.GetTextValue("Career.Shop.Energy.Popup.PurchasingProduct"), 
                                     false);

        m_shop.PurchaseConsumableProduct(m_activeRow.RowItem.IAPProductDesc.ProductId, (success, transaction) => 
        {
            if (success)
            {
                BuyItem(true);
                StaticAdHandler.PermanentlyDisableAds();
                m_shopPopup.Close();
            }
            else
            {
                m_shopPopup.ChangeMessage(LanguageManager.Instance.GetTextValue("Career.Shop.Energy.Popup.Title"),
                                             LanguageManager.Instance.GetTextValue("Career.Shop.Energy.Popup.PurchaseFailed"), 
                                             true);
            }
        });
    }

    /// <summary>
    /// isFree skips the money deduction and its save, for items already paid through the store.
    /// Inventory always gains one entry, and the row shows the new count returned by AddShopItem.
    /// </summary>
    private void BuyItem(bool isFree)
    {
        EnergyShopItem item = m_activeRow.RowItem;
        
        CareerPlayerData player = CareerManager.PlayerData;
        ManagerData managerData = player.ManagerData;
        if (!isFree)
        {
            managerData.DecreaseMoney(m_activeRow.GetCost());
            player.SaveManagerData();
        }

        InventoryItemData dataItem = player.AddShopItem(item.id);
        m_activeRow.SetNumberHeld(dataItem.count);
        // Refreshes the energy item button so its display reflects the new inventory.
        m_energyItemButton.UpdateVisuals(null);

        AchievementHandler.RegisterEnergyPurchase(item);
        CareerMenuAnalytics.RegisterStatisticsShopItem("ENERGY: " + item.itemName);

        MenuSounds.Play(MenuSounds.ESound.ShopMakePurchase);

        string label = LanguageManager.Instance.GetTextValue("Career.Shop.Energy.Popup.PurchaseCompleteFormat");
        m_shopPopup.ChangeMessage(LanguageManager.Instance.GetTextValue("Career.Shop.Energy.Popup.Title"),
                                     string.Format(label, item.itemName), true, () =>{ });
    }

    /// <summary>
    /// Matches the used item to its row by shop item id and shows the new count. It logs an error
    /// when no row has that id.
    /// </summary>
    private void OnEnergyItemUse(InventoryItemData itemData)
    {
        GameObject go = m_tableRows.Find(r => r.GetComponent<EnergyItemRow>().RowItem.id == itemData.id);

        if (go != null)
        {
            go.GetComponent<EnergyItemRow>().SetNumberHeld(itemData.count);
        }
        else
        {
            Debug.LogError("Failed to find correct row! ID: " + itemData.id);
        }
    }
    #endregion
    #region IShopComponent Members

    public void SetShopIndex(int index)
    {
        m_shopIndex = index;
    }

    public int GetShopIndex()
    {
        return m_shopIndex;
    }

    public string GetShopName()
    {
        return LanguageManager.Instance.GetTextValue("Career.Shop.Energy.Title");
    }
    #endregion
}
