/*
 * Serializes the IAPTransaction list of the ShopSaveLocal held by DataReference to JSON and
 * rebuilds it from a decoded table. Each transaction becomes a TransactionData record, which
 * ServerData converts to a Hashtable. That table is JSON-encoded and stored as a string under its
 * transaction ID, so the outer JSON holds strings of JSON, and ReadFromTable reverses the same
 * steps. Both directions return false when the weak reference no longer yields a ShopSaveLocal.
 */
using System;
using System.Collections;
using SimpleSQL;
using UnityEngine;

public class ShopLocalSaveData : SaveData
{
    public ShopLocalSaveData(string saveDataName, WeakReference dataReference)
        : base(saveDataName, dataReference)
    {
    }

    public override bool Write(out string json)
    {
        ShopSaveLocal saveLocal = DataReference.Target as ShopSaveLocal;
        if(saveLocal != null)
        {
            Hashtable saveData = new Hashtable();
            WriteToTable(saveLocal, ref saveData);
            json = MiniJSON.jsonEncode(saveData);
            return true;
        }
        else
        {
            json = null;
            return false;
        }
    }

    public override bool Read(Hashtable dataTable)
    {
        ShopSaveLocal saveLocal = DataReference.Target as ShopSaveLocal;
        if (saveLocal != null)
        {
            ReadFromTable(saveLocal, dataTable);
            return true;
        }
        return false;
    }


    /// <summary>
    /// Transactions sharing a TransactionIdentifier share one key, so only the last one is kept.
    /// PurchaseData is not among the copied fields.
    /// </summary>
    void WriteToTable(ShopSaveLocal saveService, ref Hashtable saveData)
    {
        foreach (var transaction in saveService.StoredTransactions)
        {

            TransactionData data = new TransactionData();

            data.ProductID = transaction.ProductID;
            data.TransactionID = transaction.TransactionIdentifier;
            data.PackageName = transaction.PackageName;
            data.DeveloperPayload = transaction.DeveloperPayload;
            data.Type = transaction.Type;
            data.PurchaseToken = transaction.PurchaseToken;
            data.Signature = transaction.Signature;

            Hashtable dataTable = null;

            if (ServerData.ConvertToHashtable(data, out dataTable))
            {
                string encodedData = MiniJSON.jsonEncode(dataTable);
                // A null TransactionID used as a key makes the Hashtable throw
                // ArgumentNullException.
                saveData[data.TransactionID] = encodedData;
            }
            else
            {
                Debug.LogError("Failed to save transaction with ID" + data.TransactionID);
            }
        }
    }

    void ReadFromTable(ShopSaveLocal saveService, Hashtable saveData)
    {
        // The list is cleared first, so loaded entries replace existing ones instead of adding to
        // them. Hashtable key order is unspecified, so restored order may differ from saved order.
        saveService.StoredTransactions.Clear();
        foreach(var key in saveData.Keys)
        {
            string encodedData = saveData[key].ToString();
            Hashtable data = (Hashtable)MiniJSON.jsonDecode(encodedData);
            TransactionData dataFromTable = new TransactionData();

            if (ServerData.FillData(dataFromTable, data))
            {
                IAPTransaction transaction = null;
				transaction = new IAPTransaction(dataFromTable.ProductID, dataFromTable.PackageName,
					dataFromTable.TransactionID, dataFromTable.DeveloperPayload,
					dataFromTable.Type,
					dataFromTable.PurchaseToken, dataFromTable.Signature);
                saveService.StoredTransactions.Add(transaction);
            }
            else
            {
                // A record that fails to fill is logged and skipped, and the remaining records
                // still load.
                Debug.LogError("Failed to load transaction with ID" + key);
            }
        }
    }

    /// <summary>
    /// Flat record of the persisted IAPTransaction fields, where TransactionID holds
    /// TransactionIdentifier.
    /// </summary>
    class TransactionData
    {
        public string ProductID;
        public string TransactionID;
        public string PackageName;
        public string DeveloperPayload;
        public string Type;
        public string PurchaseToken;
        public string Signature;
    }
}
