/*
 * Bridges the IIAPService contract to native functions linked into the app through
 * DllImport("__Internal"), passing instance methods as callbacks that the native side calls when
 * an operation ends. Completion handlers wait in delegate fields. Each callback turns the native
 * result into IAPTransaction values and invokes the stored handler through
 * Threader.QueueOnMainThread. Both purchase kinds use the same native call and differ only in
 * which handler field is set; InvokeAndUnregisterPurchaseEvent delivers to both fields and clears
 * them. A successful restore reports one transaction per requested ID from m_restoreProductIDs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class IAPIOS : IIAPService
{
    [DllImport("__Internal")]
    private static extern void _Product_Initialize(Action<bool> initializeCompleted, Action<string> verifyPurchaseCompleted, string productBundlePrefix);

    [DllImport("__Internal")]
    private static extern void _Product_Close(Action<bool> closeCompleted);

    [DllImport("__Internal")]
    private static extern void _Product_GetProductData(Action<string> getProductDataCompleted, string[] productIDs, int idsCount);

    /// <summary>
    /// Both purchase methods pass 1 as purchaseCount.
    /// </summary>
    [DllImport("__Internal")]
    private static extern void _Product_Purchase(Action<bool, string, string, string> purchaseCompleted, string productIdentifier, int purchaseCount);

    [DllImport("__Internal")]
    private static extern void _Product_SetPurchaseVerified(bool success, string transactionIdentifier);

    [DllImport("__Internal")]
    private static extern void _Product_RestoreCompletedTransactions(Action<bool, string, string> restoreProductCompleted, string[] productIDs, int count);


    /// <summary>
    /// Handler fields are combined with +=, so overlapping calls share one result when their
    /// callback fires.
    /// </summary>
    IAPUnexpectedErrorEventHandler m_unexpectedErrorEvent;
    IAPInitializeEventHandler m_initializeEvent;
    IAPGetProductDataEventHandler m_getProductDataEvent;
    IAPPurchaseConsumableEventHandler m_purchaseConsumableEvent;
    IAPPurchaseNonConsumableEventHandler m_purchaseNonConsumableEvent;
    IAPRestoreCompletedTransactionsEventHandler m_restoreCompletedTransactionsEvent;
    IAPAwaitingTransactionVerificationEventHandler m_awaitingVerificationEvent;

    private bool m_isInitialized = false;
    /// <summary>
    /// IDs from the last RestoreCompletedTransactions call, read back when its callback reports
    /// success.
    /// </summary>
    private string[] m_restoreProductIDs;

    public event IAPUnexpectedErrorEventHandler UnexpectedErrorEvent
    {
        add
        {
            m_unexpectedErrorEvent += value;
        }
        remove
        {
            m_unexpectedErrorEvent -= value;
        }
    }

    public bool IsInitialized
    {
        get
        {
            return m_isInitialized;
        }

        private set
        {
            m_isInitialized = value;
        }
    }

    public void Initialize(IAPInitializeEventHandler completionHandler, bool automaticVerification,
        IAPAwaitingTransactionVerificationEventHandler verificationHandler)
    {
        // A pending initialize handler blocks a second call. It is cleared when
        // OnInitializeCompleted's queued action runs.
        if(m_initializeEvent != null)
        {
            Debug.Log("Initialize IAPIOS already called!");
            return;
        }
        Debug.Log("Initializing IAP IOS");
        string productBundlePrefix = UpgradePopulator.CustomBundle;

        // OnInitializeCompleted reads m_initializeEvent only inside its queued action, so a
        // handler stored right after this native call is still seen when that action runs later.
        _Product_Initialize(OnInitializeCompleted, OnVerifyPurchaseCompleted, productBundlePrefix);
        m_initializeEvent += completionHandler;
        m_awaitingVerificationEvent += verificationHandler;
    }

    public void Close(IAPCloseEventHandler completionHandler)
    {
        // Every stored handler is cleared, and completionHandler receives true at once without
        // waiting for OnCloseCompleted.
        _Product_Close(OnCloseCompleted);
        m_initializeEvent = null;
        m_purchaseConsumableEvent = null;
        m_awaitingVerificationEvent = null;
        m_purchaseNonConsumableEvent = null;
        m_restoreCompletedTransactionsEvent = null;
        m_isInitialized = false;
        m_initializeEvent = null;
        Threader.QueueOnMainThread(() =>
        {
            if (completionHandler != null)
            {
                completionHandler(true);
            }
        });
    }

    void OnCloseCompleted(bool success)
    {
        // IsInitialized becomes false when the native close succeeds and true when it fails.
        m_isInitialized = !success;
        Threader.QueueOnMainThread(() =>
        {
            if (m_initializeEvent != null)
            {
                m_initializeEvent(success);
            }
            m_initializeEvent = null;
        });
    }

    // Called async when initialized
    void OnInitializeCompleted(bool success)
    {
        // IsInitialized takes the native result before the queued handler runs.
        m_isInitialized = success;
        Threader.QueueOnMainThread(() =>
        {
            if (m_initializeEvent != null)
            {
                m_initializeEvent(success);
            }
            m_initializeEvent = null;
        });
    }

    public void GetProductData(string[] productData, IAPGetProductDataEventHandler completionHandler)
    {
        // productData must not be null, and its length is passed separately for the native array.
        _Product_GetProductData(OnProductDataCompleted, productData, productData.Length);
        m_getProductDataEvent += completionHandler;
    }

    void OnProductDataCompleted(string jsonString)
    {
        Threader.QueueOnMainThread(() =>
        {
            if (m_unexpectedErrorEvent != null)
            {
                m_unexpectedErrorEvent("OnProductDataCompleted() received when an error occured!");
            }
        });
    }

    void OnRestoreTransactionsCompleted(string jsonString)
    {
        Threader.QueueOnMainThread(() =>
        {
            if (m_unexpectedErrorEvent != null)
            {
                m_unexpectedErrorEvent("OnRestoreTransactionsCompleted() received when an error occured!");
            }
        });
    }

    // ----- Purchase Product

    public void PurchaseConsumableProduct(string productID, IAPPurchaseConsumableEventHandler completionHandler)
    {
        m_purchaseConsumableEvent += completionHandler;
        _Product_Purchase(OnPurchaseCompleted, productID, 1);
    }

    public void PurchaseNonConsumableProduct(string productID, IAPPurchaseNonConsumableEventHandler completionHandler)
    {
        m_purchaseNonConsumableEvent += completionHandler;
        _Product_Purchase(OnPurchaseCompleted, productID, 1);
    }

    public void SetPurchaseAsVerified(bool success, IAPTransaction verifiedTransaction)
    {
        // The native side is told the result in every case. Only failure also reports (false,
        // null) to pending purchase handlers.
        _Product_SetPurchaseVerified(success, verifiedTransaction.TransactionIdentifier);

        if (!success) // Didn't verify, remove purchase
        {
            InvokeAndUnregisterPurchaseEvent(false, null);
        }
    }

    /// <summary>
    /// With no pending purchase handler, the callback is reported as an unexpected error and
    /// nothing else happens.
    /// </summary>
    void OnPurchaseCompleted(bool success, string transactionIdentifier, string productIdentifier, string jsonPurchaseTransactionString)
    {
        if(m_purchaseConsumableEvent == null && m_purchaseNonConsumableEvent == null)
        {
            Debug.LogError("ERROR! No event to handle purchase completed!");
            Threader.QueueOnMainThread(() =>
            {
                if (m_unexpectedErrorEvent != null)
                {
                    m_unexpectedErrorEvent("ERROR! No event to handle purchase completed!");
                }
            });
            return;
        }

        if (success)
        {
            // The transaction holds only product and transaction identifiers, with no store
            // fields.
            IAPTransaction transaction = new IAPTransaction(productIdentifier, transactionIdentifier);
            InvokeAndUnregisterPurchaseEvent(true, transaction);
        }
        else
        {
            Debug.Log("Purchase was not completed successfully!");
            InvokeAndUnregisterPurchaseEvent(false, null);
        }
    }

    void InvokeAndUnregisterPurchaseEvent(bool success, IAPTransaction transaction)
    {
        Threader.QueueOnMainThread(() =>
        {
            if (m_purchaseConsumableEvent != null)
            {
                m_purchaseConsumableEvent(success, transaction);
            }

            if(m_purchaseNonConsumableEvent != null)
            {
                m_purchaseNonConsumableEvent(success, transaction);
            }

            m_purchaseConsumableEvent = null;
            m_purchaseNonConsumableEvent = null;
        });
    }

    // Restore
    public void RestoreCompletedTransactions(string[] productIDs, IAPRestoreCompletedTransactionsEventHandler completionHandler)
    {
        m_restoreCompletedTransactionsEvent += completionHandler;
        m_restoreProductIDs = productIDs;
        // The method group binds to the public (bool, string, string) overload, matching the
        // delegate parameter, not to the private string overload.
        _Product_RestoreCompletedTransactions(OnRestoreTransactionsCompleted, productIDs, productIDs.Length);
    }

    /// <summary>
    /// Success builds one transaction per ID in m_restoreProductIDs. For example, IDs ["a", "b"]
    /// give ("a", "DUMMY IAP TRANSACTION ID FOR a") and ("b", "DUMMY IAP TRANSACTION ID FOR b").
    /// </summary>
    public void OnRestoreTransactionsCompleted(bool success, string transactionIdentifier, string productIdentifier)
    {
        if(m_restoreCompletedTransactionsEvent == null)
        {
            Debug.LogError("ERROR! No event to handle transaction restored!");
            Threader.QueueOnMainThread(() =>
            {
                if (m_unexpectedErrorEvent != null)
                {
                    m_unexpectedErrorEvent("ERROR! No event to handle transaction restored!");
                }
            });
            return;
        }

        if (success)
        {
            List<IAPTransaction> transactions = new List<IAPTransaction>();
            foreach (var productID in m_restoreProductIDs) {
				transactions.Add (new IAPTransaction (productID, "DUMMY IAP TRANSACTION ID FOR " + productID));
			}
			Threader.QueueOnMainThread (() => {
				m_restoreCompletedTransactionsEvent (true, transactions);
			});
        }
        else
        {
            Debug.LogError("Restore Transactions failed! error");
            Threader.QueueOnMainThread(() =>
            {
				// On failure the handler is cleared after it has been invoked.
				m_restoreCompletedTransactionsEvent (false, null);
                m_restoreCompletedTransactionsEvent = null;
            });
        }
    }

    /// <summary>
    /// Wraps the native JSON in a placeholder transaction's PurchaseData. The verification handler
    /// from Initialize must be set, because it is invoked without a null check.
    /// </summary>
    void OnVerifyPurchaseCompleted(string jsonString)
    {
        IAPTransaction verification = new IAPTransaction("ProductToVerify", "NoTransactionIDBeforeVerification");
        verification.PurchaseData = jsonString;

        Threader.QueueOnMainThread(() =>
        {
            m_awaitingVerificationEvent(verification);
        });
    }

    public void TimeoutSafetyCheck()
    {
        // Sends a verification request whose PurchaseData is "Timeout" down the same path as a
        // native callback.
        OnVerifyPurchaseCompleted("Timeout");
    }
}
