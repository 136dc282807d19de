/*
 * Shows the player's chosen energy item with its inventory count and spends one on the career
 * team. OnEnable restores the choice from PlayerPrefs, and SelectItem changes and stores it.
 * UseItem applies the item's benefits and team changes, saves, animates the energy bar from the
 * old level to the new one and removes the item from the inventory. UpdateVisuals greys out and
 * disables the button when energy is full or no item is left, conditions that also stop UseItem.
 */
using System;

using UnityEngine;

/// <summary>
/// Specific button to display an energy item which is useable
/// on the pitch during a career match
/// </summary>
[RequireComponent(typeof(UIButton))]
[RequireComponent(typeof(UIWidget))]
public class EnergyItemButton : MonoBehaviour
{
	/// <summary>
	/// Raised last in UseItem, with the inventory entry that was spent.
	/// </summary>
	public System.Action<InventoryItemData> OnItemUse;

	public bool m_forceToCan = false;
	public bool m_initEnergyBar = false;

    public UISprite m_iconSprite;
    public UILabel m_countLabel;
    public UIEnergyBar m_energyBar;

    private string m_spriteName = string.Empty;
    private int m_itemId = -1;
    private UIWidget m_widget;
    private UIButton m_button;

    private void Awake()
    {
        m_widget = GetComponent<UIWidget>();
        m_button = GetComponent<UIButton>();
    }

    private void OnEnable()
    {
        // With m_forceToCan set, stored choices are ignored and id 1 with the ENERGY_DRINK sprite
        // is used; otherwise those two are the defaults when nothing is stored.
        m_itemId = m_forceToCan ? 1 : PlayerPrefs.GetInt("energy_item_id", 1);
        m_spriteName = m_forceToCan ? "ENERGY_DRINK" : PlayerPrefs.GetString("energy_item_sprite", "ENERGY_DRINK");

        if (m_initEnergyBar && CareerManager.PlayerData != null)
        {
            m_energyBar.SetLevel(0, CareerManager.PlayerData.Team.GetTeamStart11EnergyLevel(), true);
        }

        UpdateVisuals();
    }

    public void SelectItem(EnergyShopItem energyShopItem)
	{
		m_itemId = energyShopItem.id;
		m_spriteName = energyShopItem.spriteName;

		PlayerPrefs.SetInt("energy_item_id", m_itemId);
		PlayerPrefs.SetString("energy_item_sprite", m_spriteName);

		UpdateVisuals();
	}

	public void UseItem()
	{
        if (CareerManager.PlayerData == null) return;

		CareerPlayerData playerData = CareerManager.PlayerData;
		InventoryItemData itemData = playerData.FindInventoryItem(m_itemId);
		float currentEnergy = playerData.Team.GetTeamStart11EnergyLevel();

        // Nothing is spent when the item is missing or used up, or when the starting eleven's
        // energy is already exactly 100.
        if (itemData == null || itemData.count == 0 || currentEnergy == 100.0f) return;

		EnergyShopItem shopItem = DatabaseManager.Instance.GetEnergyShopItem(m_itemId);
		if (shopItem == null)
		{
			Debug.LogError("Failed to find energy item!");
			return;
		}

		AddEnergyBenefits(shopItem.itemName, shopItem.injuryProtectionNumRounds, shopItem.fullEnergyBoostNumRounds);
		// IncreaseTeamEnergy scales its argument by 0.01, so 100 reaches the team as 1.0.
		IncreaseTeamEnergy(100);
		shopItem.ApplyTeamModifications(playerData.Team);

		Save();

		// currentEnergy was read before the changes, so the bar animates from the old level to the
		// new one.
		m_energyBar.SetLevel(currentEnergy, playerData.Team.GetTeamStart11EnergyLevel(), false);
		m_energyBar.Play();

		CareerManager.PlayerData.DeleteShopItem(itemData.id);
		UpdateVisuals(itemData);

		MenuSounds.Play((MenuSounds.ESound)shopItem.id + 4);
		AchievementHandler.RegisterUseEnergy(GameManager.HasInstance);

		if (OnItemUse != null) OnItemUse.Invoke(itemData);
	}

	public void AddEnergyBenefits(string injuryProtectionItemName, int injuryProtectionNumRounds, int fullEnergyBoostNumRounds)
	{
		var data = CareerManager.PlayerData;
		// Only items that grant protection rounds replace the name, while both counters add to
		// whatever remains from earlier items.
		if (injuryProtectionNumRounds > 0) data.injuryProtectionItemName = injuryProtectionItemName;
		data.injuryProtectionCount += injuryProtectionNumRounds;
		data.fullEnergyBoostCount += fullEnergyBoostNumRounds;
	}

	public void IncreaseTeamEnergy(int teamEnergyIncrease)
    {
        CareerManager.PlayerData.Team.IncreaseTeamEnergy((float)teamEnergyIncrease * 0.01f);
    }

    public void Save()
    {
        CareerManager.PlayerData.Save();
    }

    public void UpdateVisuals(InventoryItemData item = null)
    {
        if (CareerManager.PlayerData == null) return;

        if (item == null) item = CareerManager.PlayerData.FindInventoryItem(m_itemId);
        
        m_countLabel.text = (item != null) ? item.count.ToString() : "0";
        m_iconSprite.spriteName = m_spriteName;

		bool buttonDisabled = CareerManager.PlayerData.Team.GetTeamStart11EnergyLevel() == 100.0f || item == null || item.count == 0;
        m_widget.alpha = buttonDisabled ? 0.5f : 1.0f;
        m_button.enabled = !buttonDisabled;
    }
}
