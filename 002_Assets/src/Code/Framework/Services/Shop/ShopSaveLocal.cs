/*
 * Keeps purchase transactions in an in-memory list and saves them through SaveManager under one
 * key. SaveManager is given a ShopLocalSaveData object that holds a weak reference back to this
 * service. Initialize registers that object and loads any saved string. Each store or clear
 * changes the list, asks SaveManager for the save string under the same key and writes it to file.
 * Every completion handler is called before the method returns, and verification accepts every
 * transaction.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShopSaveLocal : IShopSaveService
{
	/// <summary>
	/// Never set in this class, so IsVerificationService is always false.
	/// </summary>
	private bool m_isVerificationService = false;
	private ShopLocalSaveData m_saveData = null;
	private List<IAPTransaction> m_storedTransactions = new List<IAPTransaction>();
	/// <summary>
	/// The same key is used to register, load and save.
	/// </summary>
	private string m_saveDataKey = "ShopSaves";

	public bool IsVerificationService
	{
		get { return m_isVerificationService; }
	}

	public List<IAPTransaction> StoredTransactions
	{
		get { return m_storedTransactions; }
	}

	public void Initialize(IShopSaveInitializeEventHandler completionHandler)
	{
		try
		{
			// We need to close it first if it's already initialized so we don't get any memory/performance issues
			if (null != m_saveData)
			{
				Close(null);
			}

			// Create the save data and register it with the save manager
			m_saveData = new ShopLocalSaveData("savedTransactions", new System.WeakReference(this));
			SaveManager instance = SaveManager.Instance;
			instance.AddReference(m_saveDataKey, m_saveData);

			// Load and read the data from it
			string saveString = null;
			// A missing save file is not a failure; only a file that loads but cannot be read
			// reports false and unregisters the data.
			if (instance.LoadStringFromFile(m_saveDataKey, out saveString))
			{
				if (!instance.ReadSaveData(m_saveDataKey, saveString))
				{
					SaveManager.Instance.RemoveReference(m_saveDataKey, m_saveData);
					if (null != completionHandler)
					{
						completionHandler(false);
					}
					return;
				}
			}

			if (null != completionHandler)
			{
				completionHandler(true);
			}
		}
		catch
		{
			if (null != completionHandler)
			{
				completionHandler(false);
			}
		}
	}

	/// <summary>
	/// A null handler is allowed; Initialize calls this with null when it reinitializes.
	/// </summary>
	public void Close(IShopSaveCloseEventHandler completionHandler)
	{
		SaveManager.Instance.RemoveReference(m_saveDataKey, m_saveData);
		m_saveData = null;
		m_storedTransactions.Clear();

		if (null != completionHandler)
		{
			completionHandler(true);
		}
	}

	public void VerifyTransaction(IAPTransaction transactionToVerify, IShopSaveVerificationEventHandler completionHandler)
	{
		if (null != completionHandler)
		{
			// Every transaction is reported as verified.
			completionHandler(true, transactionToVerify);
		}
	}

	public void StoreTransaction(IAPTransaction transactionToStore, IShopSaveTransactionCompleteEventHandler completionHandler)
	{
		// With a null handler nothing is stored.
		if (null == completionHandler)
		{
			Debug.LogError("Cannot store transaction without a valid completion handler!");
			return;
		}

		m_storedTransactions.Add(transactionToStore);

		// The string written is the one SaveManager builds for the key, not one serialized here
		// from the list.
		string saveString = SaveManager.Instance.GetSaveData(m_saveDataKey);
		SaveManager.Instance.SaveStringToFile(m_saveDataKey, saveString);

		completionHandler(true);
	}

	public void StoreTransactions(List<IAPTransaction> transactionsToStore, IShopSaveTransactionCompleteEventHandler completionHandler)
	{
		if (null == completionHandler)
		{
			Debug.LogError("Cannot store transactions without a valid completion handler!");
			return;
		}

		foreach (var transaction in transactionsToStore)
		{
			m_storedTransactions.Add(transaction);
		}

		string saveString = SaveManager.Instance.GetSaveData(m_saveDataKey);
		SaveManager.Instance.SaveStringToFile(m_saveDataKey, saveString);

		completionHandler(true);		
	}

	public void GetAllStoredTransations(IShopGetStoredTransactionsEventHandler completionHandler)
	{
		if (null == completionHandler)
		{
			Debug.LogError("Cannot get transactions without a valid completion handler!");
			return;
		}

		// Passes the live list, so the caller sees later stores and clears.
		completionHandler(m_storedTransactions);
	}

	public void GetTransactions(string productID, IShopGetStoredTransactionsEventHandler completionHandler)
	{
		if (null == completionHandler)
		{
			Debug.LogError("Cannot get transactions without a valid completion handler!");
			return;
		}

		var transactions = new List<IAPTransaction>();

		// Gather all transactions with the productID
		foreach (var transaction in m_storedTransactions)
		{
			// Exact string match; a product with no stored transactions gives an empty list.
			if (transaction.ProductID == productID)
			{
				transactions.Add(transaction);
			}
		}

		completionHandler(transactions);
	}

	public void ClearAllStoredData(IShopClearAllStoredDataEventHandler completionHandler)
	{
		if (null == completionHandler)
		{
			Debug.LogError("Cannot clear stored data without a valid completion handler!");
			return;
		}

		// The list is emptied, then the now empty state is written to file.
		m_storedTransactions.Clear();

		string saveString = SaveManager.Instance.GetSaveData(m_saveDataKey);
		SaveManager.Instance.SaveStringToFile(m_saveDataKey, saveString);

		Debug.Log("Successfully cleared the stored transaction data on this device!");
		completionHandler(true);
	}
}
