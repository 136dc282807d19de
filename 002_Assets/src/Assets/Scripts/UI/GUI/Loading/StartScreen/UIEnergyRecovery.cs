/*
 * Lists energy-boost items with the player's owned counts and shows the team's energy bar. When
 * any row's use button fires, it raises team energy, saves, animates the bar and raises
 * OnEnergyBoost. It listens to the rows' static event only while this component is enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using Velverix.Utilities;

public class UIEnergyRecovery : MonoBehaviour {
	public UIEnergyRecoveryRow[] m_rows;
	public UIEnergyBar m_energyBar;

	public static System.Action OnEnergyBoost = null;

	void OnEnable ()
	{
		UIEnergyRecoveryRow.OnUseButtonClicked += OnUseEneryBoost;	
	}

	void OnDisable ()
	{
		UIEnergyRecoveryRow.OnUseButtonClicked -= OnUseEneryBoost;	
	}

	public void Setup ()
	{
		if(CareerManager.PlayerData == null)
		{
			gameObject.SetActive(false);
			return;
		}

		List<EnergyShopItem> shopItems = DatabaseManager.Instance.GetEnergyShopItems(true);
		for (int i = 0; i < shopItems.Count && i < m_rows.Length; i++)
		{
			EnergyShopItem item = shopItems[i];
			m_rows[i].Setup(item, CareerManager.PlayerData.FindInventoryItem(item.id));
		}

		m_energyBar.SetLevel(TeamManager.Instance.PlayerControlledTeam.Info.GetTeamStart11EnergyLevel(), true);
	}

	void OnUseEneryBoost (EnergyShopItem item)
	{
		// energyGain is scaled by 0.01, so a gain of 25 adds 0.25.
		CareerManager.PlayerData.Team.IncreaseTeamEnergy(item.energyGain * 0.01f);
		CareerManager.PlayerData.Save();

		m_energyBar.SetLevel(-1.0f, CareerManager.PlayerData.Team.GetTeamStart11EnergyLevel(), false);
		m_energyBar.Play(null);

		if(OnEnergyBoost != null)
		{
			OnEnergyBoost();
		}
	}
}
