/*
 * Carries one purchase between the store services, their callers and the shop save data. The
 * two-argument constructor sets only the product and transaction identifiers and leaves every
 * store field null. The seven-argument constructor fills the store fields used by the Android
 * service and by saved data. Only Signature and PurchaseData can change after construction, and
 * the verification path assigns them.
 */
using System;
using UnityEngine;

public class IAPTransaction
{
    private string m_productID;
    private string m_transactionIdentifier;
    private string m_packageName;
    private string m_developerPayload;
    private string m_type;
    private string m_purchaseToken;
    private string m_signature;
    /// <summary>
    /// Neither constructor sets this field, and ShopLocalSaveData does not persist it.
    /// </summary>
    private string m_purchaseData;

    // Generic usage
    public IAPTransaction(string productID, string transactionIdentifier)
    {
        m_productID = productID;
        m_transactionIdentifier = transactionIdentifier;
    }

    public IAPTransaction(string productID, string packageName,
                            string transactionIdentifier, string developerPayload,
                            string type,
                            string purchaseToken, string signature)
    {
        m_productID = productID;
        m_packageName = packageName;
        m_transactionIdentifier = transactionIdentifier;
        m_developerPayload = developerPayload;
        m_type = type;
        m_purchaseToken = purchaseToken;
        m_signature = signature;
    }

    public string ProductID
    {
        get { return m_productID; }
    }

    
    public string TransactionIdentifier
    {
        get { return m_transactionIdentifier; }
    }

    public string PackageName
    {
        get { return m_packageName; }
    }

    public string DeveloperPayload
    {
        get { return m_developerPayload; }
    }

    public string Type
    {
        get { return m_type; }
    }

    public string PurchaseToken
    {
        get { return m_purchaseToken; }
    }

    public string Signature
    {
        get { return m_signature; }
        set { m_signature = value; }
    }

    public string PurchaseData
    {
        get { return m_purchaseData; }
        set { m_purchaseData = value; }
    }
}
