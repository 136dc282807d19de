using UnityEngine;

/// <summary>
/// A row of a shop table: shows its item's name, description and price (the store's price for a real-money
/// item) and tells the table when it is tapped.
/// </summary>
public class ShopItemRowBase<T> : MonoBehaviour
{
	#region Public Datamembers

	public System.Action<ShopItemRowBase<T>, T> m_onRowSelectedEventHandler;

	public UILabel m_nameLabel = null;
	public UILabel m_descriptionLabel = null;
	public UILabel m_priceLabel = null;
	public GameObject m_selectedObject = null;

	#endregion

	#region Private Datamembers

	private T m_rowItem;

	#endregion

	public T RowItem
	{
		get { return m_rowItem; }
	}

	public virtual void Setup(T item)
	{
		m_rowItem = item;

		// Only a RealShopItem fills the labels; other items are just stored, for subclasses.
		RealShopItem shopItem = item as RealShopItem;
		if (shopItem != null)
		{
			SetLabel(m_nameLabel, shopItem.itemName);
			SetLabel(m_descriptionLabel, shopItem.description);
			// The store's price text when IAPProductDesc is set, else the formatted in-game price.
			SetLabel(m_priceLabel, shopItem.IAPProductDesc != null ? shopItem.IAPProductDesc.Price : IngameCurrencyEx.GetFormattedCurrency(shopItem.price));
		}
	}

	public void SetActive()
	{
		if (m_selectedObject != null)
		{
			m_selectedObject.SetActive(true);
		}
	}

	public void SetInactive()
	{
		if (m_selectedObject != null)
		{
			m_selectedObject.SetActive(false);
		}
	}

	protected void SetLabel(UILabel label, string text)
	{
		// Rows without some label skip it.
		if (label != null)
		{
			label.text = text;
		}
	}

	// NGUI sends the tap.
	void OnClick()
	{
		if (m_onRowSelectedEventHandler != null)
		{
			// Passes the row as well as its item.
			m_onRowSelectedEventHandler(this, m_rowItem);
		}
	}
}
