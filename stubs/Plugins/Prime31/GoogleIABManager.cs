// Stand-in for Prime31's GoogleIABManager: the billing events, raised when GoogleIAB's answers arrive.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIABManager
{
    public static event Action billingSupportedEvent;
    /// <summary>
    /// Nothing in this stub raises billingNotSupportedEvent or queryInventoryFailedEvent, whereas
    /// Prime31 raises them when billing is unavailable or an inventory query fails.
    /// </summary>
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string, int> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    static GoogleIABManager()
    {
        // Unlike Prime31's manager, this stub drops every subscriber on Engine.AfterReset, so
        // handlers have to be added again after a reset.
        Engine.AfterReset += () =>
        {
            billingSupportedEvent = null;
            billingNotSupportedEvent = queryInventoryFailedEvent = consumePurchaseFailedEvent = null;
            queryInventorySucceededEvent = null;
            purchaseCompleteAwaitingVerificationEvent = null;
            purchaseSucceededEvent = consumePurchaseSucceededEvent = null;
            purchaseFailedEvent = null;
        };
    }

    internal static void billingSupported()
    {
        if (billingSupportedEvent != null)
        {
            billingSupportedEvent();
        }
    }

    internal static void queryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        if (queryInventorySucceededEvent != null)
        {
            queryInventorySucceededEvent(purchases, skus);
        }
    }

    internal static void purchaseCompleteAwaitingVerification(string purchaseData, string signature)
    {
        if (purchaseCompleteAwaitingVerificationEvent != null)
        {
            purchaseCompleteAwaitingVerificationEvent(purchaseData, signature);
        }
    }

    internal static void purchaseSucceeded(GooglePurchase purchase)
    {
        if (purchaseSucceededEvent != null)
        {
            purchaseSucceededEvent(purchase);
        }
    }

    internal static void purchaseFailed(string error, int response)
    {
        if (purchaseFailedEvent != null)
        {
            purchaseFailedEvent(error, response);
        }
    }

    internal static void consumePurchaseSucceeded(GooglePurchase purchase)
    {
        if (consumePurchaseSucceededEvent != null)
        {
            consumePurchaseSucceededEvent(purchase);
        }
    }

    internal static void consumePurchaseFailed(string error)
    {
        if (consumePurchaseFailedEvent != null)
        {
            consumePurchaseFailedEvent(error);
        }
    }
}
