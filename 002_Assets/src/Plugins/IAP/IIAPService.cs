/*
 * Defines the store contract shared by the Android, iOS and debug services, along with the
 * delegate types their results arrive through. Each operation starts its work and returns, and the
 * outcome is delivered later to the completion handler given. Errors that have no handler to
 * receive them go to UnexpectedErrorEvent instead. The verification handler passed to Initialize
 * receives transactions awaiting verification, and SetPurchaseAsVerified reports the outcome back
 * to the service.
 */
using System.Collections.Generic;

public delegate void IAPUnexpectedErrorEventHandler(string errorMessage);
public delegate void IAPInitializeEventHandler(bool success);
public delegate void IAPGetProductDataEventHandler(List<IAPProductDesc> productData);
public delegate void IAPCloseEventHandler(bool success);
public delegate void IAPPurchaseConsumableEventHandler(bool success, IAPTransaction transaction);
public delegate void IAPPurchaseNonConsumableEventHandler(bool success, IAPTransaction transaction);
public delegate void IAPRestoreCompletedTransactionsEventHandler(bool success, List<IAPTransaction> transactions);
public delegate void IAPAwaitingTransactionVerificationEventHandler(IAPTransaction verification);

public interface IIAPService
{
    event IAPUnexpectedErrorEventHandler UnexpectedErrorEvent;
    bool IsInitialized { get; }
    void TimeoutSafetyCheck();

    void Initialize(IAPInitializeEventHandler completionHandler, bool automaticVerification,
        IAPAwaitingTransactionVerificationEventHandler verificationHandler);
    void Close(IAPCloseEventHandler completionHandler);
    void GetProductData(string[] productID, IAPGetProductDataEventHandler completionHandler);
    void PurchaseConsumableProduct(string productId, IAPPurchaseConsumableEventHandler completionHandler);
    void PurchaseNonConsumableProduct(string productId, IAPPurchaseNonConsumableEventHandler completionHandler);
    void SetPurchaseAsVerified(bool success, IAPTransaction verifiedTransaction);
    void RestoreCompletedTransactions(string[] productIDs, IAPRestoreCompletedTransactionsEventHandler completionEvent);
}
