// Stand-in for Prime31's GoogleIAB (Google Play billing): no store; billing is supported, queries answer from the catalogue, and a purchase is paid only when a test sets PaysPurchases.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class GoogleIAB
{
    private static string s_publicKey;
    private static bool s_autoVerifySignatures = true;
    private static int s_orderCount;
    private static readonly List<GooglePurchase> s_owned = new List<GooglePurchase>();

    // The store's products by sku; a sku not listed is offered under its own name at 0.99 USD.
    public static readonly Dictionary<string, GoogleSkuInfo> Catalogue = new Dictionary<string, GoogleSkuInfo>();
    // Unset, every purchase fails unpaid; a test sets it to have purchases paid.
    public static bool PaysPurchases;

    static GoogleIAB()
    {
        Engine.AfterReset += () =>
        {
            s_publicKey = null;
            s_autoVerifySignatures = true;
            s_orderCount = 0;
            s_owned.Clear();
            Catalogue.Clear();
            PaysPurchases = false;
        };
    }

    public static void init(string publicKey)
    {
        s_publicKey = publicKey;
        NativeCallbacks.Later(GoogleIABManager.billingSupported);
    }

    // Nothing is bound here.
    public static void unbindService()
    {
    }

    public static void setAutoVerifySignatures(bool shouldVerify)
    {
        s_autoVerifySignatures = shouldVerify;
    }

    // Answers with every purchase owned and the asked products.
    public static void queryInventory(string[] skus)
    {
        List<GoogleSkuInfo> products = new List<GoogleSkuInfo>();
        foreach (string sku in skus)
        {
            GoogleSkuInfo product;
            if (!Catalogue.TryGetValue(sku, out product))
            {
                // An unknown sku gets an invented product here; Google Play leaves it out of the
                // reply.
                product = new GoogleSkuInfo { productId = sku, title = sku, description = sku, price = "$0.99", priceCurrencyCode = "USD" };
            }
            products.Add(product);
        }
        List<GooglePurchase> owned = new List<GooglePurchase>(s_owned);
        NativeCallbacks.Later(() => GoogleIABManager.queryInventorySucceeded(owned, products));
    }

    // Paid (only when a test's own call sets PaysPurchases), the product is owned until consumed and its data signed
    // by the store. With verification on, the store's signature is checked here; off, the data and signature go out
    // through purchaseCompleteAwaitingVerificationEvent first.
    public static void purchaseProduct(string sku, string developerPayload = "")
    {
        if (!PaysPurchases)
        {
            // 1 is Google Play billing's user-canceled response code.
            NativeCallbacks.Later(() => GoogleIABManager.purchaseFailed("Purchase not paid", 1));
            return;
        }
        if (s_owned.Exists(p => p.productId == sku))
        {
            // 7 is Google Play billing's item-already-owned response code.
            NativeCallbacks.Later(() => GoogleIABManager.purchaseFailed("Item already owned", 7));
            return;
        }
        s_orderCount++;
        GooglePurchase purchase = new GooglePurchase { productId = sku, developerPayload = developerPayload, orderId = "GPA.local-" + s_orderCount, purchaseToken = "token-" + s_orderCount };
        string purchaseData = "{\"orderId\":\"" + purchase.orderId + "\",\"productId\":\"" + sku + "\",\"purchaseToken\":\"" + purchase.purchaseToken + "\",\"developerPayload\":\"" + developerPayload + "\"}";
        purchase.signature = Sign(purchaseData, s_publicKey);
        s_owned.Add(purchase);
        if (!s_autoVerifySignatures)
        {
            NativeCallbacks.Later(() => GoogleIABManager.purchaseCompleteAwaitingVerification(purchaseData, purchase.signature));
        }
        NativeCallbacks.Later(() => GoogleIABManager.purchaseSucceeded(purchase));
    }

    public static void consumeProduct(string sku)
    {
        GooglePurchase purchase = s_owned.Find(p => p.productId == sku);
        if (purchase == null)
        {
            NativeCallbacks.Later(() => GoogleIABManager.consumePurchaseFailed("Item not owned: " + sku));
            return;
        }
        s_owned.Remove(purchase);
        NativeCallbacks.Later(() => GoogleIABManager.consumePurchaseSucceeded(purchase));
    }

    // The store signs the purchase data with its key (HMAC-SHA256 here, RSA at Google).
    private static string Sign(string purchaseData, string key)
    {
        using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key ?? string.Empty)))
        {
            return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(purchaseData)));
        }
    }
}
