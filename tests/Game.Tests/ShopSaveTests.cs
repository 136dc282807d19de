/*
 * Checks that ShopSaveLocal keeps stored purchase transactions on disk. One instance initializes,
 * stores a transaction and closes. A fresh instance then initializes over the same save and must
 * return that single transaction with its product, identifier, token and signature intact.
 */
using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
    public class ShopSaveTests
    {
        // A stored transaction is written to the shop's save and read back whole by the next start.
        [Fact]
        public void StoredTransactionIsReadBackAfterRestart()
        {
            TestGame.Reset();
            ShopSaveLocal save = new ShopSaveLocal();
            bool stored = false;
            save.Initialize(ok => Assert.True(ok));
            save.StoreTransaction(new IAPTransaction("energy_crate", "com.sportsgame.football", "GPA.1", "", "inapp", "token-1", "sig"), ok => stored = ok);
            Assert.True(stored);
            // The first instance is closed before the second one reads the same save.
            save.Close(null);

            ShopSaveLocal restarted = new ShopSaveLocal();
            List<IAPTransaction> transactions = null;
            restarted.Initialize(ok => Assert.True(ok));
            // transactions is used right after this call, so the stored list must come back before
            // the call returns.
            restarted.GetAllStoredTransations(t => transactions = t);
            IAPTransaction transaction = Assert.Single(transactions);
            Assert.Equal("energy_crate", transaction.ProductID);
            Assert.Equal("GPA.1", transaction.TransactionIdentifier);
            Assert.Equal("token-1", transaction.PurchaseToken);
            Assert.Equal("sig", transaction.Signature);
        }
    }
}
