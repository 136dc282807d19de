using UnityEngine;
using System;
using SimpleSQL;

public class CareerShopMenu : Menu
{
	public UILabel					m_moneyLabel = null;
	public UIShopTabBar				m_shopTabBar = null;
	public Shop						m_shop = null;
	public UICoachShopComponent 	m_coachShop = null;
	public UICashShopComponent		m_cashShop = null;
	public UIEnergyShopComponent	m_energyShop = null;
	public UIPlayersShopComponent	m_playerShop = null;

	private CareerPlayerData m_playerData  = null;

    private void OnEnable()
    {
        // Unsubscribing a handler that was never added does nothing, so OnDisable can run even if
        // this guard failed on enable.
        if (CareerManager.PlayerData != null && CareerManager.PlayerData.ManagerData != null)
        {
            CareerManager.PlayerData.ManagerData.OnMoneyChanged += OnMoneyChanged;
        }
    }

    private void OnDisable()
    {
        if (CareerManager.PlayerData != null && CareerManager.PlayerData.ManagerData != null)
        {
            CareerManager.PlayerData.ManagerData.OnMoneyChanged -= OnMoneyChanged;
        }
    }

	private MenuComponent m_currentShop = null;

	private MenuComponent[] m_shopComponents;
	private int m_shopIndex = 0;

	private bool m_disableTab = false;

	// Use this for initialization
	void Start()
	{
		m_shopIndex = 0;
		ShopButton[] shopButtons = GetComponentsInChildren<ShopButton>();
		// Tab indices follow the order GetComponentsInChildren returns, and each button is told
		// its own index.
		m_shopComponents = new MenuComponent[shopButtons.Length];

		for (int i = 0; i < shopButtons.Length; i++)
		{
			m_shopComponents[i] = shopButtons[i].ShopMenuComponent;
			shopButtons[i].ShopComponent.SetShopIndex(i);
		}
		

		// Requires at least one ShopButton child, otherwise indexing the empty array throws.
		m_currentShop = m_shopComponents[0];
	}
	
	protected override void OnPreShow()
	{
		try
		{
			base.OnPreShow();

			m_playerData = CareerManager.PlayerData;

			// Ensure we got the current money.
			m_moneyLabel.text = IngameCurrencyEx.GetFormattedCurrency(m_playerData.ManagerData.money, (m_playerData.ManagerData.money < 100000000));

			// Sets the shop tab bar to be active from where it was closed the last time.
			m_shopTabBar.SetActiveShop(m_currentShop);

			// Disables the shop tabs while we initiate the shop.
			m_disableTab = true;
			m_shopTabBar.DisableButtons = m_disableTab;
			m_currentShop.ShowInstant(delegate ()
				{
					// Enable the shop tabs again when the open animation is done.
					m_disableTab = false;
					m_shopTabBar.DisableButtons = m_disableTab;
				});

            CareerMenuAnalytics.RegisterScreenVisited("SHOP");
        }
        catch(Exception e)
		{
			Debug.LogError("CareerShopMenu::OnPreShow failed! Error: " + e.ToString());
		}
	}

	protected override float OnPreHide()
	{
		base.OnPreHide();

		if (m_shop.IsInitialized)
		{
			m_shop.Close(false);
		}

		return 0.0f;
	}

	protected override void OnShow()
	{
		base.OnShow();

		GotoMenuIndex(m_shopIndex);
	}

	protected override void OnHide()
	{
		// To unregister any registered events the shop popup may do.
		m_shop.Close(false);
	}

	private void Update()
	{
		// Escape does nothing while a shop popup is open or a menu transition runs.
		if (!UIShopLoadingPopup.IsShowing && // No Shop Popup is showing.
			!MenuHandler.Instance.IsChangingMenu) // We are not changing menu.
		{
            if (Input.GetKeyDown(KeyCode.Escape) == true)
			{
				OnBackClick();
			}
		}
	}

	private void OnBackClick()
	{
		MenuHandler.Instance.GotoCareerMenu();
	}

	private void OnMoneyChanged(int currentAmount)
	{
		m_moneyLabel.text = IngameCurrencyEx.GetFormattedCurrency(currentAmount, (currentAmount < 100000000));
	}

	public void ResetShop()
	{
		// Clear the tables.
		m_coachShop.ClearTable();
		m_cashShop.ClearTable();
		m_energyShop.ClearTable();
		m_playerShop.ClearTable();
	}

	public void GotoMenuIndex(int shopIndex)
	{
		// Requests made while a tab is still opening are dropped, not queued.
		if (m_disableTab == false)
		{
			// Set the shop index.
			m_shopIndex = (shopIndex % m_shopComponents.Length);

			// Nothing to do if the selected menu is already the current one.
			if (m_currentShop == m_shopComponents[m_shopIndex])
				return;

			// Keep the old menu component so it can be hidden.
			MenuComponent prevMenu = m_currentShop;
			// Set the new current menu.
			m_currentShop = m_shopComponents[m_shopIndex];

			// Only show the new Menu if we are on this specific menu.
			// Otherwise we will show it once we show this object.
			if (MenuHandler.Instance.CurrentMenu == this)
			{
				if (prevMenu != null)
				{
					prevMenu.HideInstant();
				}

				m_shopTabBar.SetActiveShop(m_currentShop);

				m_disableTab = true;
				m_shopTabBar.DisableButtons = m_disableTab;
				m_currentShop.ShowInstant(delegate ()
					{
						m_disableTab = false;
						m_shopTabBar.DisableButtons = m_disableTab;
					});
			}
		}
	}
}
