/*
 * Shared base for shop tables that show items of one data type in rows of one row-component type,
 * and link row selection to a single active row and a buy button. OnPreShow subscribes to the
 * shop's initialize, error and product-data events and to the buy click, and OnPreHide removes the
 * same handlers. When the shop reports initialization, its product ids are rebuilt from the
 * database before product data is requested, and the loading label hides once that data arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleSQL;

public abstract class UIShopComponentBase<DataType, RowType> : UITableBase<DataType> where RowType : ShopItemRowBase<DataType>
{
	#region Public Datamembers

	public Shop m_shop = null;
	public UIShopLoadingPopup m_shopPopup = null;

	public GameObject m_buyButton = null;
	public UILabel m_loadingLabel = null;

	public UILabel					m_descriptionLabel = null;
	public MenuComponent			m_descriptionComponent = null;
	#endregion

	#region Protected Datamembers

	/// <summary>
	/// The highlighted row, or null; OnRowSelected sets it, and ClearActiveRow and OnHide reset it.
	/// </summary>
	protected RowType m_activeRow = null;

	#endregion

	#region UITableBase Methods

	protected override void OnPreShow()
	{
		base.OnPreShow();

		RegisterShopEventHandlers();
		UIEventListener.Get(m_buyButton).onClick += OnBuyButtonClicked;
		m_buyButton.SetActive(false);
	}

	protected override void OnShow()
	{
		base.OnShow();

		if (m_descriptionComponent != null)
		{
			m_descriptionComponent.ShowInstant();
		}
	}

	protected override void OnPreHide()
	{
		base.OnPreHide();

		UnregisterShopEventHandlers();
		UIEventListener.Get(m_buyButton).onClick -= OnBuyButtonClicked;
		m_buyButton.SetActive(false);

		if (m_descriptionComponent != null)
		{
			m_descriptionComponent.HideInstant();
		}
	}

	protected override void OnHide()
	{
		base.OnHide();

		if (m_activeRow != null)
		{
			m_activeRow.SetInactive();
		}

		m_activeRow = null;
	}

	protected void InitializeShop()
	{
		// NotReady starts initialization and shows the loading label, ReadyToUse hides the label,
		// and any other state leaves it as it is.
		if (m_shop.CurrentState == EShopState.NotReady)
		{
			m_shop.Initialize();
			m_loadingLabel.gameObject.SetActive(true);
		}
		else if (m_shop.CurrentState == EShopState.ReadyToUse)
		{
			m_loadingLabel.gameObject.SetActive(false);
		}
	}
	#endregion

	protected RowType CreateRow(DataType item)
	{
		// Create a row.
		GameObject uiRow = NGUITools.AddChild(m_uiGrid.gameObject, m_tableRowObject);
		uiRow.SetActive(true);

		// Add it to the list of rows.
		m_tableRows.Add(uiRow);

		RowType uiComponent = uiRow.GetComponent<RowType>();
		// Rows start unhighlighted; OnPreClearTable removes this handler again.
		uiComponent.SetInactive();
		uiComponent.m_onRowSelectedEventHandler += OnRowSelected;

		// Only setup the row if the item is valid.
		// Otherwise it will pass a 'null' item.
		if (item != null)
		{
			uiComponent.Setup(item);
		}

		return uiComponent;
	}

	protected virtual void ClearActiveRow()
	{
		if (m_activeRow != null)
		{
			m_activeRow.SetInactive();
			m_activeRow = null;
		}

		m_buyButton.SetActive(false);
	}

	protected virtual void RemoveActiveRow()
	{
		if (m_activeRow == null)
			return;

		// The row is dropped from m_tableRows as well as destroyed, then OnPopulateDone runs for
		// the smaller table.
		m_tableRows.Remove(m_activeRow.gameObject);
		Destroy(m_activeRow.gameObject);
		OnPopulateDone();
	}

	protected override void OnPreClearTable()
	{
		// Removes the handler each row got in CreateRow, so cleared rows stop calling
		// OnRowSelected.
		foreach (GameObject candidate in m_tableRows)
		{
			RowType uiComponent = candidate.GetComponent<RowType>();
			uiComponent.m_onRowSelectedEventHandler -= OnRowSelected;
		}
	}

	protected void BounceBuyButton()
	{
		if (m_buyButton == null)
			return;

		StartCoroutine(BounceRoutine());
	}
	IEnumerator BounceRoutine()
	{
		UIPingPongTweener tweener = m_buyButton.GetComponent<UIPingPongTweener>();
		if (tweener == null)
		{
			tweener = m_buyButton.AddComponent<UIPingPongTweener>();
		}

		tweener.StartBouncing();

		// Each selection bounces the button for 1.4 seconds in its own coroutine.
		yield return new WaitForSeconds(1.4f);

		tweener.StopBouncing();
	}

	private void RegisterShopEventHandlers()
	{
		m_shop.InitializedEvent += OnShopInitialized;
		m_shop.UnexpectedErrorEvent += OnUnexpectedShopError;
		m_shop.GotProductDataEvent += OnGotShopProductData;
	}

	private void UnregisterShopEventHandlers()
	{
		m_shop.InitializedEvent -= OnShopInitialized;
		m_shop.UnexpectedErrorEvent -= OnUnexpectedShopError;
		m_shop.GotProductDataEvent -= OnGotShopProductData;
	}

	private void OnShopInitialized(bool success)
	{
		// Clearing first keeps ids from piling up over repeated callbacks; ids are refilled even
		// when success is false, but product data is requested only on success.
		m_shop.ClearAvailableProductIDs();

		IEnumerable<RealShopItem> realShopitems = DatabaseManager.Instance.GetRealShopItems();
		foreach (var item in realShopitems)
		{
			m_shop.AddAvailableProductID(item.Identifier);
		}

		if (success)
		{
			m_shop.RetriveProductData();
		}
	}

	private void OnGotShopProductData()
	{
		// InitializeShop shows this label, and only this event hides it again.
		m_loadingLabel.gameObject.SetActive(false);
	}

	private void OnUnexpectedShopError(string message)
	{
		string errorFormat = LanguageManager.Instance.GetTextValue("Career.Shop.Popup.UnexpectedErrorFormat");
		m_shopPopup.ChangeMessage(LanguageManager.Instance.GetTextValue("Career.Shop.Popup.Title"),
			string.Format(errorFormat, message), true, null, false, null);
	}

	protected virtual void OnRowSelected(ShopItemRowBase<DataType> uiRow, DataType itemRow)
	{
		// Choosing the row that is already active does nothing, so the bounce and click sound do
		// not repeat.
		if (uiRow != m_activeRow)
		{
			if (m_activeRow != null)
			{
				m_activeRow.SetInactive();
			}

			uiRow.SetActive();
			m_activeRow = uiRow as RowType;

			m_buyButton.SetActive(true);
			BounceBuyButton();
			MenuSounds.Play(MenuSounds.ESound.Click);
		}
	}

	/// <summary>
	/// Does nothing here; the buy button acts only through an override.
	/// </summary>
	protected virtual void OnBuyButtonClicked(GameObject button)
	{
	}
}
