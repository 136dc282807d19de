/*
 * Runs the career shop page that sells coaches, for in-game money or as real-money store products.
 * When the page is shown, a coroutine fetches the coach list and waits until the store is ready.
 * It then sorts the list and creates one row per coach that is not already hired. A buy click
 * takes one of two prompt chains: in-game money with an affordability check, or a store purchase
 * with a confirmation. Either chain asks before replacing a filled coach slot, then adds the coach
 * and saves. It then rebuilds the table so the new hire drops out, and plays the purchase sounds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.UI;

public class UICoachShopComponent : UIShopComponentBase<CoachShopItem, StaffItemRow>, IShopComponent
{
    /// <summary>
    /// Position of this page among the shop pages; only stored and returned through the
    /// IShopComponent members.
    /// </summary>
    private int m_shopIndex = 0;

    protected override void OnPreShow()
    {
        InitializeShop();
        base.OnPreShow();

        m_descriptionLabel.gameObject.SetActive(true);
        m_descriptionLabel.text = LanguageManager.Instance.GetTextValue("Career.Shop.Coach.DescriptionLine");
    }

    #region Spawning
    protected override bool UsePopulateTableRoutine
    {
        get
        {
            return true;
        }
    }

    protected override IEnumerable<CoachShopItem> GetDataSource()
    {
        return DatabaseManager.Instance.GetCoachShopItems();
    }

    /// <summary>
    /// The coroutine refreshes the hired-coach ids first, so that rows for coaches already employed
    /// are filtered out below.
    /// </summary>
    protected override IEnumerator PopulateTableRoutine(IEnumerable<CoachShopItem> dataSource)
    {
        GetUsedCoaches();

        if (dataSource == null)
        {
            Debug.LogError("Got a null data source!");
            yield break;
        }

        // If the store is not ready yet, completion is signalled once up front, and again after
        // the rows are built.
        if (m_shop.CurrentState != EShopState.ReadyToUse)
        {
            OnPopulateDone();
        }

        // Polls once per frame end until the store reports ReadyToUse, so that store products can
        // be attached to rows below.
        while (m_shop.CurrentState != EShopState.ReadyToUse)
        {
            yield return new WaitForEndOfFrame();
        }

        // Sorts a copy of the source. Fitness coaches come first, then Finance, then
        // DefensiveSkills, then any other type. Coaches of the same type are ordered by
        // coachLevel. For example, Finance level 2, Fitness level 3 and Fitness level 1 sort to
        // Fitness 1, Fitness 3, Finance 2.
        List<CoachShopItem> dataSourceList = new List<CoachShopItem>(dataSource);
        dataSourceList.Sort((CoachShopItem p1, CoachShopItem p2) => 
        {
            if (p1.coachType == p2.coachType)
                return p1.coachLevel.CompareTo(p2.coachLevel);
            else
            {
                if (p1.coachType == (int)Coach.ECoachType.Fitness)
                    return -1;
                else if (p2.coachType == (int)Coach.ECoachType.Fitness)
                    return 1;
                else if (p1.coachType == (int)Coach.ECoachType.Finance)
                    return -1;
                else if (p2.coachType == (int)Coach.ECoachType.Finance)
                    return 1;
                else if (p1.coachType == (int)Coach.ECoachType.DefensiveSkills)
                    return -1;
                else if (p2.coachType == (int)Coach.ECoachType.DefensiveSkills)
                    return 1;
            }
            
            // Two different types that are not Fitness, Finance or DefensiveSkills compare as
            // equal.
            return 0;
        });

        foreach (CoachShopItem item in dataSourceList)
        {
            // Skip coaches that are already hired.
            if (m_usedIDs.Contains(item.id))
                continue;

            // Items with a store identifier get their product looked up now, which is why the loop
            // runs only after the store is ready.
            if (item.HasIndetifier)
                item.SetIAPProduct(m_shop.GetProduct(item.Identifier));
                
            StaffItemRow rowObject = CreateRow(item);
            rowObject.SetManagerSpriteName(GetManagerSpriteName(item));
        }
        OnPopulateDone();
    }

    /// <summary>
    /// Database ids of the coaches the player currently employs, rebuilt by GetUsedCoaches at the
    /// start of each populate.
    /// </summary>
    private List<int> m_usedIDs = new List<int>();

    /// <summary>
    /// Returns true when the player already has a coach in the slot this item would fill.
    /// DefensiveSkills and OffensiveSkills coaches share the single SkillsCoach slot. Any other
    /// type returns false.
    /// </summary>
    bool IsCoachSlotUsed(CoachShopItem item)
    {
        Coach.ECoachType cost = (Coach.ECoachType)item.coachType;
        CareerPlayerData player = CareerManager.PlayerData;
        if (cost == Coach.ECoachType.DefensiveSkills || cost == Coach.ECoachType.OffensiveSkills)
        {
            if (player.SkillsCoach != null) return true;
        }
        if (cost == Coach.ECoachType.Finance)
        {
            if (player.Accountant != null) return true;
        }
        if (cost == Coach.ECoachType.Fitness)
        {
            if (player.FitnessCoach != null) return true;
        }
        return false;
    }

    /// <summary>
    /// Collects at most three ids, one each from the fitness, accountant and skills slots, skipping
    /// empty slots.
    /// </summary>
    void GetUsedCoaches()
    {
        m_usedIDs.Clear();

        CareerPlayerData player = CareerManager.PlayerData;
        
        if (player.FitnessCoach != null)
            m_usedIDs.Add( player.FitnessCoach.CoachData.coachDBId );
            
        if (player.Accountant != null)
            m_usedIDs.Add( player.Accountant.CoachData.coachDBId );

        if (player.SkillsCoach != null)
            m_usedIDs.Add( player.SkillsCoach.CoachData.coachDBId );   
    }

    /// <summary>
    /// Inspector-editable table that gives each coach type one sprite name per level: amateur, pro
    /// and expert.
    /// </summary>
    [System.Serializable]
    public class SpriteIconMapping
    {
        public Coach.ECoachType type;
        public string m_amateurSpriteName = string.Empty;
        public string m_proSpriteName = string.Empty;
        public string m_expertSpriteName = string.Empty;
    }

    public List<SpriteIconMapping> m_spriteIconMapping = new List<SpriteIconMapping>();

    /// <summary>
    /// Uses the first mapping whose type matches the item. It returns null when no mapping matches
    /// or when coachLevel is none of Amateur, Pro or Expert.
    /// </summary>
    private string GetManagerSpriteName(CoachShopItem item)
    {
        string retVal = null;

        SpriteIconMapping mapping = m_spriteIconMapping.Find(m => (int)m.type == item.coachType);
        if (mapping != null)
        {
            Coach.ECoachLevel lvl = (Coach.ECoachLevel)item.coachLevel;
            switch (lvl)
            {
                case Coach.ECoachLevel.Amateur:
                    retVal = mapping.m_amateurSpriteName;
                    break;
                case Coach.ECoachLevel.Pro:
                    retVal = mapping.m_proSpriteName;
                    break;
                case Coach.ECoachLevel.Expert:
                    retVal = mapping.m_expertSpriteName;
                    break;
            }
        }
        return retVal;
    }
    #endregion

    #region Purchase

    private List<string> m_productIDs = new List<string>();

    /// <summary>
    /// In-game purchase path. It refuses when money is below the row cost, and asks for
    /// confirmation only when the coach would replace an existing one.
    /// </summary>
    private void BuyIngameCoachPrompt()
    {
        CareerPlayerData careerData = CareerManager.PlayerData;
        ManagerData managerData = careerData.ManagerData;

        int cost = m_activeRow.GetCost();

        //Check if the player has the money
        if (managerData.money < cost)
        {
            m_shopPopup.ChangeMessage(LanguageManager.Instance.GetTextValue("Career.Shop.Coach.Popup.Title"),
                                         LanguageManager.Instance.GetTextValue("Career.Shop.Coach.Popup.CannotAfford"), 
                                         isDismissable: true);
            // Offers a link to the shop, following the cannot-afford message.
            m_shopPopup.ActivateShopLink();
        }
        else
        {
            // A filled slot needs explicit consent before buying; cancelling clears the selected
            // row so no purchase stays pending.
            if ( IsCoachSlotUsed(m_activeRow.RowItem) )
            {
                string label = LanguageManager.Instance.GetTextValue("Career.Shop.Coach.Popup.ReplaceCoachFormat");
                m_shopPopup.InitializeAndShow(LanguageManager.Instance.GetTextValue("Career.Shop.Coach.Popup.Title"),
                            string.Format(label, Coach.GetTranslatedTypeName((Coach.ECoachType)m_activeRow.RowItem.coachType)), 
                            true, 
                            ()=>
                            {
                                BuyIngameCoach(careerData, managerData);
                            }, 
                            enableCancelButton: true,
                            onCancelClick:()=>
                            {
                                ClearActiveRow();
                            });
            }
            else
            {
                BuyIngameCoach(careerData, managerData);
            }
        }
    }

    /// <summary>
    /// Real-money purchase path. The first confirmation shows the coach type, games hired and store
    /// price. The slot check happens only after that confirmation, possibly swapping the message
    /// for a replace prompt.
    /// </summary>
    private void BuyRealMoneyCoachPrompt()
    {
        CareerPlayerData careerData = CareerManager.PlayerData;
        
        string label = LanguageManager.Instance.GetTextValue("Career.Shop.Coach.Popup.AreYouSureFormat");
        m_shopPopup.InitializeAndShow(LanguageManager.Instance.GetTextValue("Career.Shop.Coach.Popup.Title"),
                        string.Format(label, Coach.GetTranslatedTypeName((Coach.ECoachType)m_activeRow.RowItem.coachType), m_activeRow.RowItem.gamesHired, m_activeRow.RowItem.IAPProductDesc.Price),  true, 
                        ()=>
                        {
                            if ( IsCoachSlotUsed(m_activeRow.RowItem) )
                            {
                                string label2 = LanguageManager.Instance.GetTextValue("Career.Shop.Coach.Popup.ReplaceCoachFormat");
                                m_shopPopup.ChangeMessage(LanguageManager.Instance.GetTextValue("Career.Shop.Coach.Popup.Title"),
                                            string.Format(label2, Coach.GetTranslatedTypeName((Coach.ECoachType)m_activeRow.RowItem.coachType)), 
                                            true, 
                                            ()=>
                                            {
                                                BuyRealMoneyCoach(careerData);
                                            }, 
                                            enableCancelButton: true,
                                            onCancelClick:()=>
                                            {
                                                ClearActiveRow();
                                            });
                            }
                            else
                            {
                                BuyRealMoneyCoach(careerData);
                            }
                        }, 
                        enableCancelButton: true,
                        onCancelClick: ()=>
                        {
                            m_shopPopup.Close();
                            ClearActiveRow();
                        });

        // Turns off auto close on the popup and passes a please-wait text.
        m_shopPopup.SetAutoClose(false, LanguageManager.Instance.GetTextValue("Career.Shop.Popup.PleaseWait"));
    }
    
    /// <summary>
    /// Completes an in-game purchase. It adds the coach, deducts the row cost, saves, and records
    /// the purchase for analytics.
    /// </summary>
    private void BuyIngameCoach(CareerPlayerData careerData, ManagerData managerData)
    {
        CoachShopItem item = m_activeRow.RowItem;

        careerData.AddCoach(item);
        managerData.DecreaseMoney(m_activeRow.GetCost());
        careerData.SaveManagerData();
            
        CareerMenuAnalytics.RegisterStatisticsShopItem("COACH: " + Coach.GetTranslatedTypeName((Coach.ECoachType)item.coachType));

        //Refresh the table to show the possibly new coach and such
        RepopulateTable();
        
        // The completion text reads the type from m_activeRow, so it runs before ClearActiveRow.
        string label = LanguageManager.Instance.GetTextValue("Career.Shop.Coach.Popup.PurchaseCompletedFormat");
        m_shopPopup.ChangeMessage(LanguageManager.Instance.GetTextValue("Career.Shop.Coach.Popup.Title"),
                                     string.Format(label, Coach.GetTranslatedTypeName((Coach.ECoachType)m_activeRow.RowItem.coachType)), 
                                     true);

        ClearActiveRow();

        OnPurchaseDone(item);
    }

    /// <summary>
    /// Shows a non-dismissable purchasing message, then hands the product id to the store. The rest
    /// runs in the store callback.
    /// </summary>
    private void BuyRealMoneyCoach(CareerPlayerData careerData)
    {
        m_shopPopup.ChangeMessage(LanguageManager.Instance.GetTextValue("Career.Shop.Coach.Popup.Title"), 
                                     LanguageManager.Instance.GetTextValue("Career.Shop.Coach.Popup.PurchasingProduct"), 
                                     false);

        m_shop.PurchaseConsumableProduct(m_activeRow.RowItem.IAPProductDesc.ProductId, (success, transaction) => {
        
            // On success the coach is added without deducting in-game money, since it was paid
            // through the store. Ads are also disabled for good.
            if (success)
            {
                CoachShopItem item = m_activeRow.RowItem; 

                careerData.AddCoach(item);
                careerData.SaveManagerData();
                CareerMenuAnalytics.RegisterStatisticsIAPItem(item.id.ToString() + " - " + ((Coach.ECoachType)item.coachType).ToString());

                //Refresh the table to show the possibly new coach and such
                RepopulateTable();

                string label = LanguageManager.Instance.GetTextValue("Career.Shop.Coach.Popup.PurchaseCompletedFormat");
                m_shopPopup.ChangeMessage(LanguageManager.Instance.GetTextValue("Career.Shop.Coach.Popup.Title"), 
                                             string.Format(label, Coach.GetTranslatedTypeName((Coach.ECoachType)m_activeRow.RowItem.coachType)), 
                                             true);
                
                StaticAdHandler.PermanentlyDisableAds();
                OnPurchaseDone(item);
            }
            else
            {
                m_shopPopup.ChangeMessage(LanguageManager.Instance.GetTextValue("Career.Shop.Coach.Popup.Title"),
                                             LanguageManager.Instance.GetTextValue("Career.Shop.Coach.Popup.PurchaseFailed"), 
                                             true);
            }
            // Runs on both outcomes, so the selection is released whether the purchase succeeded
            // or failed.
            ClearActiveRow();
        });
    }

    /// <summary>
    /// Shared follow-up for both purchase paths. It marks the coach incident flag and plays the
    /// purchase sound. A type-specific voice sound follows 1.5 seconds later.
    /// </summary>
    private void OnPurchaseDone(CoachShopItem item)
    {
        CareerManager.IncidentFlags.MarkHaveCheckedCoach();
        MenuSounds.Play(MenuSounds.ESound.ShopMakePurchase);

        Delayer.Delay( 1.5f, () =>
        {
            Coach.ECoachType type = (Coach.ECoachType)item.coachType;
            if (type == Coach.ECoachType.Finance)
                MenuSounds.Play(MenuSounds.ESound.ShopCoachAccountant);
            else if (type == Coach.ECoachType.DefensiveSkills || type == Coach.ECoachType.OffensiveSkills)
                MenuSounds.Play(MenuSounds.ESound.ShopCoachSkills);
            else if (type == Coach.ECoachType.Fitness)
                MenuSounds.Play(MenuSounds.ESound.ShopCoachFitness);
        });

        // Only hiring a Fitness coach resets the time-since-last-coach counter.
        if (item.coachType == (int)Coach.ECoachType.Fitness)
            CareerManager.IncidentFlags.ResetTimeSinceLastCoach();
    }

    /// <summary>
    /// Does nothing without a selected row. Otherwise it checks the store product first, then the
    /// offline flag, and falls back to the in-game purchase.
    /// </summary>
    protected override void OnBuyButtonClicked(GameObject button)
    {
        if (m_activeRow != null)
        {
            if (m_activeRow.RowItem.IAPProductDesc != null)
            {
                BuyRealMoneyCoachPrompt();
            }
            else if (m_activeRow.RowItem.IsOffline)
            {
                m_shopPopup.InitializeAndShow(LanguageManager.Instance.GetTextValue("Career.Shop.Coach.Popup.Title"), LanguageManager.Instance.GetTextValue("Career.Shop.Coach.Offline"), true);
                // Offline items cannot be bought, so the selection is dropped right after the
                // notice.
                ClearActiveRow();
            }
            else
            {
                BuyIngameCoachPrompt();
            }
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

    /// <summary>
    /// Shop tab title, looked up in the current language on each call.
    /// </summary>
    public string GetShopName()
    {
        return LanguageManager.Instance.GetTextValue("Career.Shop.Coach.Title");
    }

    #endregion
}
