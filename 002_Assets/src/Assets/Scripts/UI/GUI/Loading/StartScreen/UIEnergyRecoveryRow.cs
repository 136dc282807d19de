/*
 * Shows one energy-boost item with its owned count, and greys out and disables its button when
 * none are owned; using it deletes one item from player data, refreshes the row, then raises the
 * static OnUseButtonClicked event with the shop item.
 */
using UnityEngine;
using Velverix.Utilities;

public class UIEnergyRecoveryRow : AutoMemberConnector {
	public UILabel m_descriptionLabel;
	public UILabel m_countLabel;
	public GameObject m_button;
	
	private UIWidget m_widget;
	private InventoryItemData m_inventoryData;
	private EnergyShopItem m_shopItem;

	public static System.Action<EnergyShopItem> OnUseButtonClicked = null;
	
	public void Setup(EnergyShopItem item, InventoryItemData inventoryData)
	{
		m_widget = gameObject.GetComponent<UIWidget>();
		if(m_widget == null)
		{
			Debug.LogError("Must have a widget!");
		}
		m_shopItem				= item;
		m_inventoryData 		= inventoryData;
		m_descriptionLabel.text = item.description;
		m_countLabel.text 		= string.Format("({0})", inventoryData != null ? inventoryData.count : 0);

		// A missing inventory entry counts as zero: the row drops to half alpha and every
		// MonoBehaviour on the button is disabled so it no longer reacts.
		if(inventoryData == null || inventoryData.count == 0)
		{
			m_widget.alpha = 0.5f;
			MonoBehaviour[] components = m_button.GetComponents<MonoBehaviour>();
			foreach(MonoBehaviour mb in components)
			{
				mb.enabled = false;
			}
		}
		else
		{
			m_widget.alpha = 1f;
			MonoBehaviour[] components = m_button.GetComponents<MonoBehaviour>();
			foreach(MonoBehaviour mb in components)
			{
				mb.enabled = true;
			}
		}
	}

	void UseButtonClicked ()
	{
		CareerManager.PlayerData.DeleteShopItem(m_inventoryData.id);
		Setup(m_shopItem, m_inventoryData);

		if(OnUseButtonClicked != null)
		{
			OnUseButtonClicked(m_shopItem);
		}
	}
}
