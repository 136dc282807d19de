/*
 * Keeps one shop tab highlighted at a time and tints a shared line with that tab's color.
 * SetActiveShop clears the highlight, then finds the button whose menu component matches and
 * passes it to the click handler. While DisableButtons is set, clicks change nothing, and
 * SetActiveShop leaves no tab highlighted.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIShopTabBar : MonoBehaviour
{
	public List<ShopButton> m_shopButtons = new List<ShopButton>();
	public UISprite m_whiteLine = null;

	private bool m_disableButtons = false;
	public bool DisableButtons { get { return m_disableButtons; } set { m_disableButtons = value; } }

	private ShopButton m_activeButton = null;

	private void OnEnable()
	{
		foreach (var shopButton in m_shopButtons)
		{
			UIEventListener.Get(shopButton.gameObject).onClick += (OnTabButtonClick);
			// Each tab starts unhighlighted on enable; a click or SetActiveShop highlights one
			// later.
			shopButton.SetInactive();
		}
	}

	private void OnDisable()
	{
		foreach (var shopButton in m_shopButtons)
		{
			UIEventListener.Get(shopButton.gameObject).onClick -= (OnTabButtonClick);
		}
	}

	public void SetActiveShop(MenuComponent currentShop)
	{
		if (m_activeButton != null)
		{
			m_activeButton.SetInactive();
		}

		m_activeButton = null;

		foreach (var shopButton in m_shopButtons)
		{
			if (shopButton.ShopMenuComponent == currentShop)
			{
				OnTabButtonClick(shopButton.gameObject);
				break;
			}
		}
	}

	private void OnTabButtonClick(GameObject button)
	{
		if (m_disableButtons == false)
		{
			ShopButton shopButton = button.GetComponent<ShopButton>();

			if (shopButton != null && m_activeButton != shopButton)
			{
				if (m_activeButton != null)
				{
					m_activeButton.SetInactive();
				}

				m_activeButton = shopButton;
				shopButton.SetActive();
				m_whiteLine.color = shopButton.m_activeBGColor;
			}
		}
	}
}
