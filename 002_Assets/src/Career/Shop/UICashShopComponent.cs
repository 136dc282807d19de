/*
 * Shows the shop's cash packs as table rows and sells them as consumable store purchases. The rows
 * are built only after the shop reaches ReadyToUse, and each item gets the store product matching
 * its Identifier. A buy with no product shows an offline popup. Otherwise the purchase runs, and
 * on success the pack's amount is credited to the manager and saved, and ads are turned off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The cash page of the career shop: packs of game money bought for real money through the shop.
/// </summary>
public class UICashShopComponent : UIShopComponentBase<CashShopItem, ShopItemRowBase<CashShopItem>>, IShopComponent
{
    /// <summary>
    /// The position given by SetShopIndex and returned by GetShopIndex.
    /// </summary>
    private int m_shopIndex = 0;

    protected override void OnPreShow()
    {
        InitializeShop();
        base.OnPreShow();

        m_descriptionLabel.gameObject.SetActive(false);
    }

    #region Spawning
    /// <summary>
    /// Rows are built by PopulateTableRoutine, which can wait frame by frame for the shop.
    /// </summary>
    protected override bool UsePopulateTableRoutine
    {
        get
        {
            return true;
        }
    }

    protected override IEnumerable<CashShopItem> GetDataSource()
    {
        return DatabaseManager.Instance.GetCashShopItems();
    }

    protected override IEnumerator PopulateTableRoutine(IEnumerable<CashShopItem> dataSource)
    {
        if (m_shop.CurrentState != EShopState.ReadyToUse)
        {
            OnPopulateDone();
        }

        // Items are not read until the shop is ReadyToUse, so every row can get its store product.
        while (m_shop.CurrentState != EShopState.ReadyToUse)
        {
            yield return new WaitForEndOfFrame();
        }

        foreach (CashShopItem item in dataSource)
        {
            item.SetIAPProduct(m_shop.GetProduct(item.Identifier));
            CreateRow(item);
        }
        OnPopulateDone();
    }
    #endregion

    #region Purchase

    protected override void OnBuyButtonClicked(GameObject button)
    {
        if (m_activeRow == null)
            return;

        // An item without product data cannot be bought. The popup shows the offline text and the
        // selection is cleared.
        if (m_activeRow.RowItem.IAPProductDesc == null)
        {
            m_shopPopup.InitializeAndShow(LanguageManager.Instance.GetTextValue("Career.Shop.Popup.Title"), LanguageManager.Instance.GetTextValue("Career.Shop.Cash.Offline"), true);
            ClearActiveRow();
            return;
        }

        // The item is captured before the purchase so the callback credits the right pack even
        // after ClearActiveRow has reset the selection.
        CashShopItem item = m_activeRow.RowItem;
        m_shopPopup.ChangeMessage(LanguageManager.Instance.GetTextValue("Career.Shop.Popup.Title"),
                                     LanguageManager.Instance.GetTextValue("Career.Shop.Popup.PleaseWait"),
                                     false);

        // On failure the message stays the failure text. On success the money is added and saved,
        // the purchase is logged as "<id> - CASH", ads are disabled for good and a sound plays. In
        // both cases the popup is updated and the row cleared.
        m_shop.PurchaseConsumableProduct(item.IAPProductDesc.ProductId, (success, transaction) =>
        {
            string message = LanguageManager.Instance.GetTextValue("Career.Shop.Cash.PurchaseFailed");
            if (success)
            {
                CareerPlayerData careerData = CareerManager.PlayerData;
                careerData.ManagerData.IncreaseMoney(item.amount);
                careerData.SaveManagerData();
                CareerMenuAnalytics.RegisterStatisticsIAPItem(item.id.ToString() + " - CASH");
                StaticAdHandler.PermanentlyDisableAds();
                MenuSounds.Play(MenuSounds.ESound.ShopMakePurchase);

                message = string.Format(LanguageManager.Instance.GetTextValue("Career.Shop.Cash.PurchaseCompleteFormat"), IngameCurrencyEx.GetFormattedCurrency(item.amount));
            }
            m_shopPopup.ChangeMessage(LanguageManager.Instance.GetTextValue("Career.Shop.Popup.Title"), message, true);
            ClearActiveRow();
        });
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
        return LanguageManager.Instance.GetTextValue("Career.Shop.Cash.Title");
    }

    #endregion
}
