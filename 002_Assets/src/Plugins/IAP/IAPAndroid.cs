/*
 * Connects the IIAPService contract to the GoogleIAB plugin. Each public call stores the caller's
 * handler in a delegate field, subscribes instance methods to GoogleIABManager events, then starts
 * the plugin request. The matching callback unsubscribes, builds IAPTransaction or IAPProductDesc
 * values, passes them to the stored handler through Threader.QueueOnMainThread, and clears that
 * handler. Consumable purchases are consumed before success is reported, while non-consumable ones
 * carry a payload and are reported at once. GetProductData caches owned purchases that
 * PurchaseConsumableProduct checks later, and a reported purchase failure starts an inventory
 * query that can turn it into a success.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;

public class IAPAndroid : IIAPService
{
    const string CONSUMABLE_PAYLOAD = "CONSUMABLE_PRODUCT";
    /// <summary>
    /// Passed as developer payload by PurchaseNonConsumableProduct and compared by
    /// OnPurchaseSucceeded to choose between reporting the purchase at once and consuming it first;
    /// a purchase with any other payload, or none, is consumed.
    /// </summary>
    const string NON_CONSUMABLE_PAYLOAD = "NON_CONSUMABLE_PRODUCT";

    /// <summary>
    /// Copied from Initialize. It is passed to GoogleIAB.setAutoVerifySignatures in
    /// OnBillingSupported, and when true it makes SetPurchaseAsVerified return without doing
    /// anything.
    /// </summary>
    private bool m_automaticVerification = true;
    /// <summary>
    /// Non-null only while an Initialize is pending, and Initialize uses it as its re-entry guard.
    /// It is cleared inside the queued callback, so once a result has been delivered, Initialize
    /// can run again.
    /// </summary>
    private IAPInitializeEventHandler m_initializeEvent;
    /// <summary>
    /// Handler fields are combined with +=, so calls made while one is pending share a single
    /// result. Each field is nulled inside the queued action after it has run.
    /// </summary>
    private IAPGetProductDataEventHandler m_getProductDataEvent;
    private IAPPurchaseConsumableEventHandler m_purchaseConsumableEvent;
    private IAPPurchaseNonConsumableEventHandler m_purchaseNonConsumableEvent;
    private IAPRestoreCompletedTransactionsEventHandler m_restoreCompletedTransactionsEvent;
    private IAPAwaitingTransactionVerificationEventHandler m_awaitingVerificationEvent;
    private IAPUnexpectedErrorEventHandler m_unexpectedErrorEvent;

    private string m_androidPublicKey;
    private bool m_isInitialized = false;

    /// <summary>
    /// Product looked for by the post-failure inventory check in OnSanityCheck. It is assigned only
    /// when PurchaseConsumableProduct actually starts a store purchase.
    /// </summary>
    private string m_currentProductIDInProcess = string.Empty;
    /// <summary>
    /// Owned purchases from the last successful GetProductData query. PurchaseConsumableProduct
    /// removes a matching entry and completes it through OnPurchaseSucceeded instead of buying
    /// again.
    /// </summary>
    private List<GooglePurchase> m_storedPurchases = new List<GooglePurchase>();

    private string lastId = string.Empty;

    public IAPAndroid(string androidPublicKey)
    {
        m_androidPublicKey = androidPublicKey;
        // Threader is forced to initialize at construction, before any method below queues work
        // through it.
        Threader.ForceInitialize();
    }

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
        // Assigned before the re-entry guard, so a repeated call still overwrites the flag. The
        // new value only reaches the plugin if OnBillingSupported has not run yet.
        m_automaticVerification = automaticVerification;

        if (m_initializeEvent != null)
        {
            Debug.Log("Initialize IAPAndroid already called!");
            return;
        }

        Debug.Log("Initializing android");
        m_initializeEvent += completionHandler;
        m_awaitingVerificationEvent += verificationHandler;

        // Whichever billing event fires unsubscribes both handlers, so each init request yields at
        // most one result.
        GoogleIABManager.billingSupportedEvent += OnBillingSupported;
        GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupported;

        GoogleIAB.init(m_androidPublicKey);
    }

    public void Close(IAPCloseEventHandler completionHandler)
    {
        // Only the verification subscription and its handler are dropped here. Purchase,
        // product-data and restore subscriptions stay as they are, and completionHandler receives
        // true without waiting for the plugin.
        GoogleIAB.unbindService();
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= OnAwaitingVerification;
        m_awaitingVerificationEvent = null;
        m_isInitialized = false;
        Threader.QueueOnMainThread(() =>
        {
            if (completionHandler != null)
            {
                completionHandler(true);
            }
        });
    }

    public void GetProductData(string[] productData, IAPGetProductDataEventHandler completionHandler)
    {
        // A null handler is rejected and reported through UnexpectedErrorEvent, queued, rather
        // than starting a query whose result no one would receive.
        if (completionHandler == null)
        {
            Debug.LogError("Error! Cannot get product data without a valid completion event handler! Aborting process!");
            Threader.QueueOnMainThread(() =>
            {
                if (m_unexpectedErrorEvent != null)
                {
                    m_unexpectedErrorEvent("Error! Cannot get product data without a valid completion event handler! Aborting process!");
                }
            });
            return;
        }

        // Shares the queryInventory events with RestoreCompletedTransactions and the purchase
        // sanity check. A query result arriving while more than one of them is subscribed reaches
        // every subscriber.
        m_getProductDataEvent += completionHandler;
        RegisterGetProductDataEvents();
        GoogleIAB.queryInventory(productData);
    }

    public void PurchaseConsumableProduct(string productID, IAPPurchaseConsumableEventHandler completionHandler)
    {
        lastId = productID;
        if (completionHandler == null)
        {
            Debug.LogError("Cannot complete purchase with an invalid completionHandler! Aborting process...");
            Threader.QueueOnMainThread(() =>
            {
                if (m_unexpectedErrorEvent != null)
                {
                    m_unexpectedErrorEvent("Cannot complete purchase with an invalid completionHandler! Aborting process...");
                }
            });
            return;
        }
        m_purchaseConsumableEvent += completionHandler;
        RegisterPurchaseEvents();

        // Seems Google Api can sometimes send the purchase failed event when the purchase actually succeeded,
        // we need a sanity check to see if we already own the product in case of failed purchase
        GooglePurchase alreadyOwn = m_storedPurchases.Find((p) => { return string.Compare(p.productId, productID, true) == 0; });
        // The match is case-insensitive, so a cached "coins.10" matches a request for "Coins.10".
        // The entry is removed so that one cached purchase is completed only once.
        // OnPurchaseSucceeded then consumes it unless its payload is NON_CONSUMABLE_PAYLOAD.
        if(alreadyOwn != null)
        {
            Debug.LogError("ALREADY OWN: " + alreadyOwn.productId);
            m_storedPurchases.Remove(alreadyOwn);
            OnPurchaseSucceeded(alreadyOwn);
        }
        else
        {
            m_currentProductIDInProcess = productID;
            // Called without a payload, so the resulting purchase takes the consume path in
            // OnPurchaseSucceeded.
            GoogleIAB.purchaseProduct(productID);
        }
    }

    public void PurchaseNonConsumableProduct(string productID, IAPPurchaseNonConsumableEventHandler completionHandler)
    {
        if (completionHandler == null)
        {
            Debug.LogError("Cannot complete purchase with an invalid completionHandler! Aborting process...");
            Threader.QueueOnMainThread(() =>
            {
                if (m_unexpectedErrorEvent != null)
                {
                    m_unexpectedErrorEvent("Cannot complete purchase with an invalid completionHandler! Aborting process...");
                }
            });
            return;
        }
        m_purchaseNonConsumableEvent += completionHandler;
        RegisterPurchaseEvents();
        // The payload makes OnPurchaseSucceeded report this purchase without consuming it. No
        // owned-purchase cache check happens on this path.
        GoogleIAB.purchaseProduct(productID, NON_CONSUMABLE_PAYLOAD);
    }

    public void SetPurchaseAsVerified(bool success, IAPTransaction verifiedTransaction)
    {
        if (m_automaticVerification)
        {
            //This should not be called if we verify the purchase automatically
            return;
        }

        // A successful manual verification only logs. Purchase events stay subscribed, and nothing
        // is consumed or reported from here.
        if (success)
        {
            Debug.LogError("(Android) setting product as verified is not implemented!");
        }
        else // Failed verification
        {
            Debug.LogError("Verification failed!");
            // On failed verification, the plugin purchase events are dropped and every pending
            // purchase handler receives (false, null).
            UnregisterPurchaseEvents();
            InvokeAndUnregisterPurchaseEvent(false, null);
        }
    }

    public void RestoreCompletedTransactions(string[] productIDs, IAPRestoreCompletedTransactionsEventHandler completionHandler)
    {
        if (completionHandler == null)
        {
            Debug.LogError("ERROR!: Cannot perform RestoreCompletedTransactions without a valid completionHandler!");
            Threader.QueueOnMainThread(() =>
            {
                if (m_unexpectedErrorEvent != null)
                {
                    m_unexpectedErrorEvent("ERROR!: Cannot perform RestoreCompletedTransactions without a valid completionHandler!");
                }
            });
            return;
        }

        m_restoreCompletedTransactionsEvent += completionHandler;
        // Restore reuses the inventory query: every owned purchase it returns becomes a restored
        // transaction in OnRestoreTransactionsSucceeded.
        RegisterTransactionEvents();
        GoogleIAB.queryInventory(productIDs);
    }

    /// <summary>
    /// Delegate += adds a duplicate for every call, and each UnregisterPurchaseEvents removes one.
    /// Calls to the two methods must therefore stay paired one to one, or a plugin event calls a
    /// handler more than once.
    /// </summary>
    void RegisterPurchaseEvents()
    {
        GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;
        GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
        GoogleIABManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceeded;
        GoogleIABManager.consumePurchaseFailedEvent += OnConsumePurchaseFailed;
    }

    void UnregisterPurchaseEvents()
    {
        GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
        GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;
        GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumePurchaseSucceeded;
        GoogleIABManager.consumePurchaseFailedEvent -= OnConsumePurchaseFailed;
    }

    /// <summary>
    /// A plugin success with no pending handler is reported as an unexpected error, and the
    /// purchase is neither consumed nor reported.
    /// </summary>
    void OnPurchaseSucceeded(GooglePurchase purchase)
    {
        if (m_purchaseConsumableEvent == null && m_purchaseNonConsumableEvent == null)
        {
            Debug.LogError("ERROR!, No event to handle successful transaction!");
            UnregisterPurchaseEvents();
            Threader.QueueOnMainThread(() =>
            {
                if (m_unexpectedErrorEvent != null)
                {
                    m_unexpectedErrorEvent("ERROR!, No event to handle successful transaction!");
                }
            });
            return;
        }

        // The payload decides the path. NON_CONSUMABLE_PAYLOAD purchases are reported now.
        // Anything else is consumed first and reported from OnConsumePurchaseSucceeded or
        // OnConsumePurchaseFailed, with purchase events staying subscribed until then.
        if (purchase.developerPayload == NON_CONSUMABLE_PAYLOAD)
        {
            // The plugin's orderId becomes the transaction identifier, third constructor argument.
            IAPTransaction transaction = new IAPTransaction(purchase.productId, purchase.packageName,
                purchase.orderId, purchase.developerPayload,
                purchase.type,
                purchase.purchaseToken, purchase.signature);

            UnregisterPurchaseEvents();
            InvokeAndUnregisterPurchaseEvent(true, transaction);
        }
        else
        {
            Debug.Log("Consuming product:" + purchase.productId);
            GoogleIAB.consumeProduct(purchase.productId);
        }
    }

    /// <summary>
    /// A failure is not reported straight away: an inventory query for m_currentProductIDInProcess
    /// decides the outcome, and purchase events stay subscribed until OnSanityCheck finishes.
    /// </summary>
    private void OnPurchaseFailed(string error, int errorNr)
    {
        Debug.LogError("The purchase failed! error: " + error + " errorNr: " + errorNr);

        // The purchase might have actually succeed, check the query inventory
        GoogleIABManager.queryInventorySucceededEvent += OnSanityCheck;
        // Both events go to OnSanityCheck. Overload resolution binds the (List, List) version to
        // the success event and the (string) version to the failure event.
        GoogleIABManager.queryInventoryFailedEvent += OnSanityCheck;
        GoogleIAB.queryInventory(new string[] { m_currentProductIDInProcess });
    }

    private void InvokePurchaseFailed()
    {
        UnregisterPurchaseEvents();
        InvokeAndUnregisterPurchaseEvent(false, null);
    }

    /// <summary>
    /// If the query lists the product as owned, the reported failure runs the normal success path
    /// (consume or report). Otherwise the failure is passed on to the handlers.
    /// </summary>
    void OnSanityCheck(List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfo)
    {
        // Both subscriptions are removed first, so any later inventory query does not re-enter
        // this check.
        GoogleIABManager.queryInventorySucceededEvent -= OnSanityCheck;
        GoogleIABManager.queryInventoryFailedEvent -= OnSanityCheck;

        GooglePurchase existing = purchases.Find((p) => { return string.Compare(p.productId, m_currentProductIDInProcess, true) == 0; });

        if(existing != null)
        {
            OnPurchaseSucceeded(existing);
        }
        else
        {
            Debug.LogError("Sanity check couldn't find product either, continuing with fail...");
            InvokePurchaseFailed();
        }
    }

    /// <summary>
    /// A failed confirmation query ends the purchase as failed, with a null transaction.
    /// </summary>
    void OnSanityCheck(string error)
    {
        GoogleIABManager.queryInventorySucceededEvent -= OnSanityCheck;
        GoogleIABManager.queryInventoryFailedEvent -= OnSanityCheck;
        Debug.LogError("Failed to do query sanity check! Error: " + error);
        InvokePurchaseFailed();
    }

    /// <summary>
    /// Final step of the consume path: the consumed purchase, not the original one, is turned into
    /// the reported transaction.
    /// </summary>
    void OnConsumePurchaseSucceeded(GooglePurchase purchase)
    {
        if (m_purchaseConsumableEvent == null && m_purchaseNonConsumableEvent == null)
        {
            Debug.LogError("ERROR!, No event to handle successful transaction!");
            UnregisterPurchaseEvents();
            Threader.QueueOnMainThread(() =>
            {
                if (m_unexpectedErrorEvent != null)
                {
                    m_unexpectedErrorEvent("ERROR!, No event to handle successful transaction!");
                }
            });
            return;
        }

        IAPTransaction transaction = new IAPTransaction(purchase.productId, purchase.packageName,
            purchase.orderId, purchase.developerPayload,
            purchase.type,
            purchase.purchaseToken, purchase.signature);
        UnregisterPurchaseEvents();
        InvokeAndUnregisterPurchaseEvent(true, transaction);
    }

    /// <summary>
    /// A consume failure reaches the caller as a failed purchase with a null transaction.
    /// </summary>
    void OnConsumePurchaseFailed(string error)
    {
        Debug.Log("The consume purchase failed! error: " + error);
        UnregisterPurchaseEvents();
        InvokeAndUnregisterPurchaseEvent(false, null);
    }

    /// <summary>
    /// Both purchase delegate fields receive the same result and are then cleared, so whichever
    /// kind of purchase is pending gets it. The fields are read when the queued action runs, not
    /// when it is queued.
    /// </summary>
    void InvokeAndUnregisterPurchaseEvent(bool success, IAPTransaction transaction)
    {
        Threader.QueueOnMainThread(() =>
        {
            if (m_purchaseConsumableEvent != null)
            {
                m_purchaseConsumableEvent(success, transaction);
            }

            if (m_purchaseNonConsumableEvent != null)
            {
                m_purchaseNonConsumableEvent(success, transaction);
            }

            m_purchaseConsumableEvent = null;
            m_purchaseNonConsumableEvent = null;
        });
    }

    /// <summary>
    /// Builds a transaction whose product and ID are fixed placeholder strings. Only PurchaseData
    /// and Signature carry the plugin's purchase.
    /// </summary>
    void OnAwaitingVerification(string purchaseData, string signature)
    {
        Debug.Log("(Android)Awaiting verification - purchaseData: " + purchaseData + ", signature:" + signature);

        if (m_awaitingVerificationEvent == null)
        {
            Debug.LogError("ERROR! No event set to handle the verification process!");
            Threader.QueueOnMainThread(() =>
            {
                if (m_unexpectedErrorEvent != null)
                {
                    m_unexpectedErrorEvent("ERROR! No event set to handle the verification process!");
                }
            });
            return;
        }

        IAPTransaction verification = new IAPTransaction("ProductToVerify", "NoTransactionIDBeforeVerification");
        verification.PurchaseData = purchaseData;
        verification.Signature = signature;

        Threader.QueueOnMainThread(() =>
        {
            m_awaitingVerificationEvent(verification);
        });
    }

    /// <summary>
    /// IsInitialized is set even with no pending Initialize handler. The verification flag and the
    /// verification subscription are applied only when a handler is pending.
    /// </summary>
    void OnBillingSupported()
    {
        m_isInitialized = true;

        if (m_initializeEvent != null)
        {
            GoogleIAB.setAutoVerifySignatures(m_automaticVerification);

            Threader.QueueOnMainThread(() =>
            {
                // m_initializeEvent is read and cleared only when this queued action runs.
                m_initializeEvent(true);
                m_initializeEvent = null;
            });

            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += OnAwaitingVerification;
        }

        GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
        GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupported;
    }

    /// <summary>
    /// The verification handler is also cleared inside the queued action, so a failed Initialize
    /// leaves no handler to receive verifications.
    /// </summary>
    void OnBillingNotSupported(string error)
    {
        Debug.LogError("In app billing is not supported! error: " + error);
        m_isInitialized = false;
        if (m_initializeEvent != null)
        {
            Threader.QueueOnMainThread(() =>
            {
                m_initializeEvent(false);
                m_initializeEvent = null;
                m_awaitingVerificationEvent = null;
            });
        }

        GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
        GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupported;
    }

    void RegisterGetProductDataEvents()
    {
        GoogleIABManager.queryInventorySucceededEvent += OnGetProductDataSucceeded;
        GoogleIABManager.queryInventoryFailedEvent += OnGetProductDataFailed;
    }

    void UnregisterGetProductDataEvents()
    {
        GoogleIABManager.queryInventorySucceededEvent -= OnGetProductDataSucceeded;
        GoogleIABManager.queryInventoryFailedEvent -= OnGetProductDataFailed;
    }

    /// <summary>
    /// Replaces the owned-purchase cache used by PurchaseConsumableProduct with this query's
    /// purchases.
    /// </summary>
    void OnGetProductDataSucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfo)
    {
        m_storedPurchases.Clear();
        m_storedPurchases.AddRange(purchases);
        List<IAPProductDesc> productList = new List<IAPProductDesc>();

        foreach (var product in skuInfo)
        {
            // priceCurrencyCode fills both CurrencyCode and CurrencySymbol, so a product priced in
            // GBP gets "GBP" as its symbol too.
            productList.Add(new IAPProductDesc(product.productId, product.title, product.price, product.description, product.priceCurrencyCode, product.priceCurrencyCode));
        }

        UnregisterGetProductDataEvents();
        Threader.QueueOnMainThread(() =>
        {
            if (m_getProductDataEvent != null)
            {
                m_getProductDataEvent(productList);
            }
            m_getProductDataEvent = null;
        });
    }

    void OnGetProductDataFailed(string error)
    {
        Debug.LogError("Getting product data failed! error -" + error);
        UnregisterGetProductDataEvents();
        Threader.QueueOnMainThread(() =>
        {
            if (m_getProductDataEvent != null)
            {
                // On failure the handler receives null, not an empty list.
                m_getProductDataEvent(null);
            }
            m_getProductDataEvent = null;
        });
    }

    public void TimeoutSafetyCheck()
    {

    }

    void RegisterTransactionEvents()
    {
        GoogleIABManager.queryInventorySucceededEvent += OnRestoreTransactionsSucceeded;
        GoogleIABManager.queryInventoryFailedEvent += OnRestoreTransactionsFailed;
    }

    void UnregisterTransactionEvents()
    {
        GoogleIABManager.queryInventorySucceededEvent -= OnRestoreTransactionsSucceeded;
        GoogleIABManager.queryInventoryFailedEvent -= OnRestoreTransactionsFailed;
    }

    /// <summary>
    /// Each owned purchase becomes one transaction, with orderId as identifier. An empty purchase
    /// list still reports success with an empty list.
    /// </summary>
    void OnRestoreTransactionsSucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfo)
    {
        List<IAPTransaction> transactions = new List<IAPTransaction>();
        foreach (var purchase in purchases)
        {
            transactions.Add(new IAPTransaction(purchase.productId, purchase.packageName,
                purchase.orderId, purchase.developerPayload,
                purchase.type,
                purchase.purchaseToken, purchase.signature));
        }

        UnregisterTransactionEvents();
        Threader.QueueOnMainThread(() =>
        {
            if (m_restoreCompletedTransactionsEvent != null)
            {
                m_restoreCompletedTransactionsEvent(true, transactions);
            }
            m_restoreCompletedTransactionsEvent = null;
        });
    }

    void OnRestoreTransactionsFailed(string error)
    {
        Debug.LogError("Restore Transactions failed! error - " + error);
        UnregisterTransactionEvents();
        Threader.QueueOnMainThread(() =>
        {
            if (m_restoreCompletedTransactionsEvent != null)
            {
                // On failure the handler receives null, not an empty list.
                m_restoreCompletedTransactionsEvent(false, null);
            }
            m_restoreCompletedTransactionsEvent = null;
        });
    }

    public void OnReturningFromPurchase()
    {
    }
}
