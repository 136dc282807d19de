/*
 * Fronts an in-app purchase service and a local transaction store with a state machine that allows
 * one operation at a time. Most public calls accept only ReadyToUse; Initialize accepts only
 * Dormant. They move the shop into a busy state, and callbacks from the IAP and save services
 * return it to ReadyToUse and raise the public events. Initialization runs in a chain: check the
 * settings, create the IAP service with the Android public key, initialize the save service, then
 * initialize the IAP service with a verification callback routed through the save service. Product
 * IDs must be added before product data or restores are requested, and Close clears them.
 */
using UnityEngine;
using Velverix;
using System.Collections.Generic;
using System;
using Velverix.Utilities;

public class Shop : MonoBehaviour
{
	public Action<bool> InitializedEvent;
	public Action<bool> CloseEvent;
	public Action GotProductDataEvent;
	public Action OnPreviousPurchasesRestored;
	public Action<string> UnexpectedErrorEvent;
	public Action<bool, IAPTransaction> PurchaseConsumableCompleteEvent;		// Hooked into the Android service for relaying
	public Action<bool, IAPTransaction> PurchaseNonConsumableCompleteEvent;		// Hooked into the Android service for relaying

	private string m_androidPublicKey = string.Empty;
	private IShopSaveService m_saveService = null;
	private IIAPService m_iapService = null;
	/// <summary>
	/// Product IDs the caller registers; they are sent to the IAP service for product data and
	/// restores. Duplicates are rejected, and Close empties the list.
	/// </summary>
	private List<string> m_availableProductIDs = new List<string>();
	private StateMachine<EShopState> m_state = new StateMachine<EShopState>();
	/// <summary>
	/// Replaced as a whole by each product data result, so it holds only the latest response.
	/// </summary>
	private List<IAPProductDesc> m_availableProducts = new List<IAPProductDesc>();
	/// <summary>
	/// Callback for the consumable purchase in progress. No second purchase can overwrite it,
	/// because a purchase leaves ReadyToUse until it finishes.
	/// </summary>
	private Action<bool, IAPTransaction> m_onConsumableComplete = null;

	public EShopState CurrentState
	{
		get { return m_state.CurrentStateType; }
	}

	public List<IAPProductDesc> AvailableProducts
	{
		get { return m_availableProducts; }
	}

	/// <summary>
	/// True in ReadyToUse and in every busy state except Initializing and Closing, so it stays true
	/// during a purchase or restore.
	/// </summary>
	public bool IsInitialized
	{
		get
		{
			return m_state.CurrentStateType != EShopState.Dormant && 
				   m_state.CurrentStateType != EShopState.Initializing &&
				   m_state.CurrentStateType != EShopState.Closing;
		}
	}

#region MonoBehaviours

	/// <summary>
	/// Builds the save service and the state table here, so Awake must have run before any public
	/// method is called.
	/// </summary>
	void Awake()
	{
		// Create a local save service
		m_saveService = new ShopSaveLocal();

		// Set up the state machine
		m_state.AddState(EShopState.Dormant);
		// States added with a callback are the ones whose entry starts service work; the public
		// methods for them only switch state.
		m_state.AddState(EShopState.Initializing, InitializingEnter);
		m_state.AddState(EShopState.ReadyToUse);
		m_state.AddState(EShopState.Closing, ClosingEnter);
		m_state.AddState(EShopState.RetrievingProductData, RetrievingProductDataEnter);
		m_state.AddState(EShopState.PurchasingConsumable);
		m_state.AddState(EShopState.PurchasingNonConsumable);
		m_state.AddState(EShopState.RestoringTransactions, RestoringTransactionsEnter);

		// Starting in Dormant is what lets the first Initialize call through.
		m_state.TriggerState(EShopState.Dormant);
	}

	void Update()
	{
		// The state machine is advanced once per frame.
		m_state.Update();
	}

#endregion

#region Public

	public void Initialize()
	{
		// Any state other than Dormant is refused, including a close that is still in progress.
		if (m_state.CurrentStateType == EShopState.Dormant)
		{
			m_state.TriggerState(EShopState.Initializing);
		}
		else
		{
			Debug.LogError("Shop is already initialized!");
		}
	}

	public void AddAvailableProductID(string productID)
	{
		if (!m_availableProductIDs.Contains(productID))
		{
			m_availableProductIDs.Add(productID);
		}
		else
		{
			Debug.LogError("Shop already contains productId:" + productID);
		}
	}

	public void ClearAvailableProductIDs()
	{
		m_availableProductIDs.Clear();
	}

	public void Close(bool force = false)
	{
		// With force set, Closing is entered from any state, including a busy or Dormant one.
		if (force || m_state.CurrentStateType == EShopState.ReadyToUse)
		{
			m_state.TriggerState(EShopState.Closing);
		}
		else if (m_state.CurrentStateType == EShopState.Dormant)
		{
			Debug.LogError("Shop is already closed!");
		}
		else
		{
			Debug.LogError("Cannot close shop while in state " + m_state.CurrentStateType.ToString());
		}
	}

	public void RetriveProductData()
	{
		// An empty ID list is refused before the state is checked, so nothing changes state.
		if (m_availableProductIDs.Count == 0)
		{
			Debug.LogError("There are no available productIDs to get info about!");
			return;
		}

		if (m_state.CurrentStateType == EShopState.ReadyToUse)
		{
			m_state.TriggerState(EShopState.RetrievingProductData);
		}
		else
		{
			Debug.LogError("Cannot get product data while in state " + m_state.CurrentStateType.ToString());
		}
	}
	
	public IAPProductDesc GetProduct(string id)
	{
		// Returns null when there are no products or no match; Find returns the first non-null
		// entry whose ProductId equals id.
		if (m_availableProducts == null || m_availableProducts.Count == 0)
		{
			return null;
		}
		else
		{
			return m_availableProducts.Find(p => p != null && p.ProductId == id);
		}
	}

	public void PurchaseConsumableProduct(string productID, Action<bool, IAPTransaction> onPurchaseComplete = null)
	{
		if (m_state.CurrentStateType == EShopState.ReadyToUse)
		{	
			// The callback is stored before the purchase starts, so it is in place if the service
			// reports back at once.
			m_onConsumableComplete = onPurchaseComplete;
			m_state.TriggerState(EShopState.PurchasingConsumable);
			m_iapService.PurchaseConsumableProduct(productID, OnPurchaseConsumable);
		}
		else
		{
			Debug.LogError("Cannot purchase product while in state " + m_state.CurrentStateType.ToString());
		}
	}

	/// <summary>
	/// This path has no per-call callback; its result arrives only through
	/// PurchaseNonConsumableCompleteEvent.
	/// </summary>
	public void PurchaseNonConsumableProduct(string productID)
	{
		if (m_state.CurrentStateType == EShopState.ReadyToUse)
		{
			m_state.TriggerState(EShopState.PurchasingNonConsumable);
			m_iapService.PurchaseNonConsumableProduct(productID, OnPurchaseNonConsumable);
		}
		else
		{
			Debug.LogError("Cannot purchase product while in state " + m_state.CurrentStateType.ToString());
		}	
	}

	public void GetStoredPurchaseHistory(IShopGetStoredTransactionsEventHandler completionHandler)
	{
		// Only Dormant is refused, so history can be read during a busy state. It does not change
		// state.
		if (m_state.CurrentStateType == EShopState.Dormant)
		{
			Debug.LogError("Cannot get purchase history while in state " + m_state.CurrentStateType.ToString() + ", You need to call Initialize first!");
			return;
		}

		m_saveService.GetAllStoredTransations(completionHandler);
	}

	public void RestorePreviousTransactions()
	{
		if (m_state.CurrentStateType == EShopState.ReadyToUse)
		{
			m_state.TriggerState(EShopState.RestoringTransactions);
		}
		else
		{
			Debug.LogError("Cannot restore previous transactions while in state " + m_state.CurrentStateType.ToString());
		}
	}

#endregion

#region Private

	/// <summary>
	/// Missing settings are reported as a failed initialization through OnInitialize(false).
	/// </summary>
	private void InitializingEnter()
	{
		// Make sure we have valid settings
		if (GameSettings.Current == null)
		{
			OnInitialize(false);
			return;
		}

		// Grab the public key
		m_androidPublicKey = GameSettings.Current.androidPublicShopKey;

		// Module
		if (null == m_iapService)
		{
			m_iapService = new IAPAndroid(m_androidPublicKey);
			m_iapService.UnexpectedErrorEvent += OnUnexpectedError;
		}

		// Begin the initialization process...
		m_saveService.Initialize(OnSaveServiceInitialize);
	}

	private void ClosingEnter()
	{
		// Both lists are cleared at once, so product IDs must be added again after reopening.
		m_availableProductIDs.Clear();
		m_availableProducts.Clear();

		// Both closes start together. Only the IAP result in OnClose sets the next state; the save
		// result is only logged.
		m_saveService.Close(OnSaveServiceClose);
		m_iapService.Close(OnClose);
	}

	private void RetrievingProductDataEnter()
	{
		// ToArray hands the service a copy of the IDs as they are at this moment.
		m_iapService.GetProductData(m_availableProductIDs.ToArray(), OnGetProductData);		
	}

	private void RestoringTransactionsEnter()
	{
		m_iapService.RestoreCompletedTransactions(m_availableProductIDs.ToArray(), OnRestoreTransactionsFinished);
	}

	// Triggers when an unexpected error occurs
	private void OnUnexpectedError(string error)
	{
		// Trigger the global unexpected error event	
		if (null != UnexpectedErrorEvent)
		{
			UnexpectedErrorEvent(error);
		}

		// Always trigger ready to use unless we're in this state, in which case we'll close it
		if (m_state.CurrentStateType != EShopState.Dormant && m_state.CurrentStateType != EShopState.Initializing)
		{
			m_state.TriggerState(EShopState.ReadyToUse);
		}
		else
		{
			m_state.TriggerState(EShopState.Dormant);
		}
	}

	// Called when the initialize function has processed
	private void OnInitialize(bool success)
	{
		// The state becomes ReadyToUse whatever the value of success.
		m_state.TriggerState(EShopState.ReadyToUse);
		if (null != InitializedEvent)
		{
			InitializedEvent(success);
		}
	}

	private void OnClose(bool success)
	{
		if (success)
		{
			Debug.Log("IAP Service Closed Successfully!");
			m_state.TriggerState(EShopState.Dormant);

			if (m_iapService != null)
			{ 
				m_iapService.UnexpectedErrorEvent -= OnUnexpectedError;
			}
		}
		else
		{
			Debug.LogError("Failed To close shop!");
			// A failed close leaves the shop usable.
			m_state.TriggerState(EShopState.ReadyToUse); // Return back to ready to use
		}

		// Trigger the onclose event
		if (null != CloseEvent)
		{
			CloseEvent(success);
		}
	}

	// Called when the request for product data completes
	private void OnGetProductData(List<IAPProductDesc> productDescriptions)
	{
		// Clearing first means a null result leaves no products, not stale ones.
		m_availableProducts.Clear();
		if (null != productDescriptions)
		{
			m_availableProducts.AddRange(productDescriptions);
		}

		m_state.TriggerState(EShopState.ReadyToUse);
		if (null != GotProductDataEvent)
		{
			GotProductDataEvent();
		}
	}

	/// <summary>
	/// Order of steps: the public event fires, then the per-call callback fires and is released,
	/// then the transaction is stored. The state stays PurchasingConsumable until
	/// OnStoreTransactionComplete runs.
	/// </summary>
	private void OnPurchaseConsumable(bool success, IAPTransaction transaction)
	{
		if (null != PurchaseConsumableCompleteEvent)
		{
			PurchaseConsumableCompleteEvent(success, transaction);
		}

		if (null != m_onConsumableComplete)
		{
			m_onConsumableComplete(success, transaction);
		}
		m_onConsumableComplete = null;

		if (success)
		{
			m_saveService.StoreTransaction(transaction, OnStoreTransactionComplete);
		}
		else
		{
			Debug.LogError("Purchase failed!");
			m_state.TriggerState(EShopState.ReadyToUse);
		}
	}

	/// <summary>
	/// Same path as the consumable case, without a per-call callback.
	/// </summary>
	private void OnPurchaseNonConsumable(bool success, IAPTransaction transaction)
	{
		if (null != PurchaseNonConsumableCompleteEvent)
		{
			PurchaseNonConsumableCompleteEvent(success, transaction);
		}

		if (success)
		{
			m_saveService.StoreTransaction(transaction, OnStoreTransactionComplete);
		}
		else
		{
			Debug.LogError("Purchase failed!");
			m_state.TriggerState(EShopState.ReadyToUse);
		}
	}

	private void OnRestoreTransactionsFinished(bool success, List<IAPTransaction> restoredProducts)
	{	
		if (success)
		{
			foreach(var item in restoredProducts)
			{
				Debug.LogWarning("ASS: " + item.ProductID);
			}

			// Clear and restore
			m_saveService.ClearAllStoredData(clearSuccess =>
			{
				// Store the new transactions
				if (clearSuccess)
				{
					m_saveService.StoreTransactions(restoredProducts, OnStoreTransactionComplete);
				}

				// Notify that the previous purchases were restored
				if (null != OnPreviousPurchasesRestored)
				{
					OnPreviousPurchasesRestored();
				}
			});
		}
		else
		{
			if (null != UnexpectedErrorEvent)
			{
				UnexpectedErrorEvent("Failed to restore previous purchases");
			}

			Debug.LogError("Failed to restore previous purchases");
			m_state.TriggerState(EShopState.ReadyToUse);
		}
	}

	/// <summary>
	/// Verification round trip: the IAP service asks, the save service decides, and
	/// OnVerificationComplete sends the result back. It is wired up in OnSaveServiceInitialize.
	/// </summary>
	private void OnAwaitingVerification(IAPTransaction transactionToVerify)
	{
		m_saveService.VerifyTransaction(transactionToVerify, OnVerificationComplete);
	}

	private void OnVerificationComplete(bool success, IAPTransaction verifiedTransaction)
	{
		m_iapService.SetPurchaseAsVerified(success, verifiedTransaction);
	}

	private void OnSaveServiceInitialize(bool success)
	{
		if (success)
		{
			Debug.Log("Save Service Initialized! Initializing the IAP Service...");
			// Passes the negation of IsVerificationService. With ShopSaveLocal that flag stays
			// false, so the argument is true.
			m_iapService.Initialize(OnInitialize, false == m_saveService.IsVerificationService, OnAwaitingVerification);
		}
		else
		{
			Debug.LogError("Save Service Initialized FAILED!");
			m_state.TriggerState(EShopState.Dormant);
			OnInitialize(false);
		}
	}

	private void OnSaveServiceClose(bool success)
	{
		if (success)
		{
			Debug.Log("Save Service Closed Successfully!");
		}
		else
		{
			Debug.LogError("Save Service Close FAILED!");
		}
	}

	/// <summary>
	/// Every store path ends here, and it returns to ReadyToUse even when storing failed.
	/// </summary>
	private void OnStoreTransactionComplete(bool success)
	{
		if (false == success)
		{
			Debug.LogError("ERROR! Failed to store transactions!");
		}

		// Trigger ready to use
		m_state.TriggerState(EShopState.ReadyToUse);
	}

#endregion
}
