/*
 * Implements IIAPService without contacting any store: every result is built locally and handed to
 * the caller through Threader.QueueOnMainThread. Initialize resets an in-memory product list that
 * GetProductData filters. Purchases always succeed with a fresh GUID as transaction ID, restore
 * returns an empty list, and verification is only logged. Unlike the platform services it keeps no
 * pending-handler fields, so each call completes on its own, and a null completion handler throws
 * when its queued action runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Velverix.Utilities;

public class IAPDebug : IIAPService
{
    /// <summary>
    /// Set by Initialize to the same value passed to its handler, and cleared by Close.
    /// </summary>
    private bool m_isInitialized = false;
    IAPUnexpectedErrorEventHandler m_unexpectedErrorEvent;

    /// <summary>
    /// Catalogue that GetProductData searches. It is cleared on every Initialize and Close.
    /// </summary>
    private List<IAPProductDesc> m_productDescriptions = new List<IAPProductDesc>();

    public IAPDebug()
    {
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
        bool success = false;
        m_productDescriptions.Clear();

		if (success) {
			m_productDescriptions.Add (new IAPProductDesc ("com.examplestudio.tikitakasoccer.50k", "50000", "0.69", "Initial investment, a solid base", "GBP", "£"));
			m_productDescriptions.Add (new IAPProductDesc ("com.examplestudio.tikitakasoccer.150k", "150000", "1.49", "Advanced investor, provides options", "GBP", "£"));
			m_productDescriptions.Add (new IAPProductDesc ("com.examplestudio.tikitakasoccer.300k", "300000", "2.49", "Local level investment, time to push on", "GBP", "£"));
			m_productDescriptions.Add (new IAPProductDesc ("com.examplestudio.tikitakasoccer.500k", "500000", "3.99", "Non-league level investment, aim high", "GBP", "£"));
			m_productDescriptions.Add (new IAPProductDesc ("com.examplestudio.tikitakasoccer.1m", "1000000", "5.99", "League level investment, bright future", "GBP", "£"));
			m_productDescriptions.Add (new IAPProductDesc ("com.examplestudio.tikitakasoccer.2point5m", "2500000", "6.99", "Champion level investment, near big time", "GBP", "£"));
			m_productDescriptions.Add (new IAPProductDesc ("com.examplestudio.tikitakasoccer.5m", "5000000", "9.99", "Premier level investment, big time", "GBP", "£"));
			m_productDescriptions.Add (new IAPProductDesc ("com.examplestudio.tikitakasoccer.10m", "10000000", "16.99", "Oligarch level investment, domination", "GBP", "£"));
			m_productDescriptions.Add (new IAPProductDesc ("com.examplestudio.tikitakasoccer.25m", "25000000", "29.99", "Middle Eastern investment, total football", "GBP", "£"));
			m_productDescriptions.Add (new IAPProductDesc ("com.examplestudio.tikitakasoccer.coach1", "Coach Awesome", "0.69", "Coach Awesome", "GBP", "£"));
			m_productDescriptions.Add (new IAPProductDesc ("com.examplestudio.tikitakasoccer.coach2", "Coach Super Awesome", "1.49", "Coach Super Awesome", "GBP", "£"));
			m_productDescriptions.Add (new IAPProductDesc ("com.examplestudio.tikitakasoccer.coach3", "Coach Super Mega Awesome", "2.49", "Coach Super Mega Awesome", "GBP", "£"));
			m_productDescriptions.Add (new IAPProductDesc ("com.examplestudio.tikitakasoccer.energyItem1", "Energy item #1", "0.69", "Gain a lot!", "GBP", "£"));
			m_productDescriptions.Add (new IAPProductDesc ("com.examplestudio.tikitakasoccer.energyItem2", "Energy item #2", "1.49", "Gain a lot more!", "GBP", "£"));
		}

		// IsInitialized and the completion handler receive the same value, so the two always
		// agree.
		m_isInitialized = success;
        Threader.QueueOnMainThread(() =>
        {
            completionHandler(success);
        });
    }

    public void Close(IAPCloseEventHandler completionHandler)
    {
        // The handler always receives true, and the catalogue and IsInitialized are reset before
        // it runs.
        m_productDescriptions.Clear();
        m_isInitialized = false;
        Threader.QueueOnMainThread(() =>
        {
            completionHandler(true);
        });
    }

    public void GetProductData(string[] productIDs, IAPGetProductDataEventHandler completionHandler)
    {
        List<IAPProductDesc> productList = new List<IAPProductDesc>();

        foreach (var product in productIDs)
        {
            // Exact, case-sensitive match on ProductId, and IDs not in the catalogue are dropped.
            // Requesting two IDs of which one is known returns a one-item list, and an empty
            // catalogue returns an empty list. productIDs must not be null.
            IAPProductDesc productDesc = m_productDescriptions.Find((IAPProductDesc p) => { return p.ProductId == product; });
            if (productDesc != null)
            {
                productList.Add(productDesc);
            }
        }

        // The result arrives after DelayRoutine waits one second under Coroutiner and then queues
        // the handler through Threader.
        Coroutiner.StartRoutine(DelayRoutine(1, () =>
        {
            Threader.QueueOnMainThread(() =>
            {
                completionHandler(productList);
            });
        }));
    }

    public void PurchaseConsumableProduct(string productID, IAPPurchaseConsumableEventHandler completionHandler)
    {
        Threader.QueueOnMainThread(() =>
        {
            // Guid.NewGuid gives every purchase a distinct transaction ID, even repeated purchases
            // of the same product.
            completionHandler(true, new IAPTransaction(productID, Guid.NewGuid().ToString()));
        });
    }

    public void PurchaseNonConsumableProduct(string productID, IAPPurchaseNonConsumableEventHandler completionHandler)
    {
        Threader.QueueOnMainThread(() =>
        {
            completionHandler(true, new IAPTransaction(productID, Guid.NewGuid().ToString()));
        });
    }

    public void SetPurchaseAsVerified(bool success, IAPTransaction transactionToVerify)
    {
        Debug.Log("Setting transaction as verified - success:" + success.ToString());
    }

    public void RestoreCompletedTransactions(string[] productIDs, IAPRestoreCompletedTransactionsEventHandler completionHandler)
    {
        List<IAPTransaction> debugList = new List<IAPTransaction>();
        // Always reports success with an empty list, whatever productIDs holds.
        Threader.QueueOnMainThread(() =>
        {
            completionHandler(true, debugList);
        });
    }

    /// <summary>
    /// WaitForSeconds uses scaled game time, so with a time scale of zero onDone is never reached.
    /// </summary>
    IEnumerator DelayRoutine(float delay, Action onDone)
    {
        yield return new WaitForSeconds(delay);
        onDone();
    }

    public void TimeoutSafetyCheck()
    {
    }
}
