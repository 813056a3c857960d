// Stand-in for Unity IAP's UnityPurchasing: starts the store, which answers unpaid (every purchase fails as declined) unless a test sets TestPays.
namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        /// <summary>
        /// Tests only. While true, purchases succeed: the product gets a transaction and a receipt and
        /// is handed to IStoreListener.ProcessPurchase. While false (the default, and again after
        /// Engine.Reset()), every purchase fails with PurchaseFailureReason.PaymentDeclined.
        /// </summary>
        public static bool TestPays;

        static UnityPurchasing() { Engine.BeforeReset += () => TestPays = false; }

        /// <summary>The store answers on the next frame: OnInitialized with the builder's products, or OnInitializeFailed when there are none.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener, builder.Definitions);
            Engine.NextFrame(() =>
            {
                if (store.products.all.Length == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(store, store);
            });
        }
    }
}
