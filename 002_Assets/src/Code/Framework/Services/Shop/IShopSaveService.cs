/*
 * Asynchronous storage for purchase transactions. Each operation returns nothing and reports
 * through the completion delegate passed to it.
 */
using System.Collections.Generic;

/// <summary>
/// Most handlers carry only a success flag. Verification also hands back the transaction, and
/// reading the store hands back the list.
/// </summary>
public delegate void IShopSaveInitializeEventHandler(bool success);
public delegate void IShopSaveCloseEventHandler(bool success);
public delegate void IShopSaveVerificationEventHandler(bool success, IAPTransaction verifiedTransaction);
public delegate void IShopSaveTransactionCompleteEventHandler(bool success);
public delegate void IShopGetStoredTransactionsEventHandler(List<IAPTransaction> transactions);
public delegate void IShopClearAllStoredDataEventHandler(bool success);

/// <summary>
/// Where the shop keeps (and may verify) its purchase transactions.
/// </summary>
public interface IShopSaveService
{
	/// <summary>
	/// Tells whether this service is used to verify transactions as well as store them.
	/// </summary>
	bool IsVerificationService { get; }

	void Initialize(IShopSaveInitializeEventHandler completionHandler);
	void Close(IShopSaveCloseEventHandler completionHandler);
	/// <summary>
	/// The result arrives through the handler with the success flag and the verified transaction.
	/// </summary>
	void VerifyTransaction(IAPTransaction transactionToVerify, IShopSaveVerificationEventHandler completionHandler);
	void StoreTransaction(IAPTransaction transactionToStore, IShopSaveTransactionCompleteEventHandler completionHandler);
	void StoreTransactions(List<IAPTransaction> transactionsToStore, IShopSaveTransactionCompleteEventHandler completionHandler);
	/// <summary>
	/// Every stored transaction is handed over in one list.
	/// </summary>
	void GetAllStoredTransations(IShopGetStoredTransactionsEventHandler completionHandler);
	void ClearAllStoredData(IShopClearAllStoredDataEventHandler completionHandler);
}
