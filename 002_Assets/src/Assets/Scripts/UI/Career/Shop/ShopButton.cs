/*
 * Tab button for the career shop. Clicking it sends the shop menu to the page index reported by
 * the linked menu component, and SetActive or SetInactive recolour its background and label.
 */
using UnityEngine;

/// <summary>
/// Tab button that opens its shop page and shows whether it is active
/// </summary>
public class ShopButton : MonoBehaviour
{
	public CareerShopMenu m_shopMenu;
	public UISprite m_backgroundSprite;
	public UILabel m_buttonLabel;
	public MenuComponent m_shopMenuComponent;

	public Color m_activeBGColor = Color.white;
	public Color m_inactiveBGColor = Color.white;
	public Color m_activeTextColor = Color.white;
	public Color m_inactiveTextColor = Color.white;

	private bool m_isActive;
	private IShopComponent m_shopComponent;

	public MenuComponent ShopMenuComponent
	{
		get { return m_shopMenuComponent; }
	}

	public IShopComponent ShopComponent
	{
		get { return m_shopComponent; }
	}

	public bool IsActive
	{
		get { return m_isActive; }
	}

	private void Awake()
	{
		if (m_shopMenuComponent == null) return;

		// m_shopComponent stays null unless the linked component implements IShopComponent, and
		// OnClick depends on it being set.
		MenuComponent component = m_shopMenuComponent.GetComponent<MenuComponent>();
		if (component != null)
		{
			if (component is IShopComponent) m_shopComponent = component as IShopComponent;
		}
	}

	public void OnClick()
	{
		m_shopMenu.GotoMenuIndex(m_shopComponent.GetShopIndex());
	}

	public void SetActive()
	{
		m_backgroundSprite.color = m_activeBGColor;
		m_buttonLabel.color = m_activeTextColor;
	}

	public void SetInactive()
	{
		m_backgroundSprite.color = m_inactiveBGColor;
		m_buttonLabel.color = m_inactiveTextColor;
	}
}
