using UnityEngine;

/// <summary>
/// A button that opens the career shop at its page.
/// </summary>
public class ShopLinkButton : MonoBehaviour
{
	public int m_shopIndex;

	/// <summary>
	/// Opens the career shop at the page set in m_shopIndex.
	/// </summary>
	public void GotoShopMenu()
	{
		MenuHandler.Instance.GotoCareerShopMenu(m_shopIndex);
	}
}
