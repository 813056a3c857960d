// Stand-in for the app store behind Unity IAP: answers each purchase on a following frame, declined unless UnityPurchasing.TestPays.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    internal sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener _listener;
        readonly HashSet<string> _owned = new HashSet<string>();
        readonly HashSet<Product> _unconfirmed = new HashSet<Product>();
        Product _inProgress;

        public ProductCollection products { get; }

        internal StandInStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
        {
            _listener = listener;
            products = new ProductCollection(definitions.Select(d => new Product(d)));
        }

        public void InitiatePurchase(string productId) => InitiatePurchase(products.WithID(productId));

        public void InitiatePurchase(Product product)
        {
            if (product == null || !products.all.Contains(product) || !product.availableToPurchase)
            {
                Engine.NextFrame(() => _listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            if (_inProgress != null || _unconfirmed.Contains(product))
            {
                Engine.NextFrame(() => _listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                return;
            }
            _inProgress = product;
            Engine.NextFrame(() =>
            {
                _inProgress = null;
                if (!UnityPurchasing.TestPays)
                {
                    Debug.Log("Store: purchase of " + product.definition.id + " declined");
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.transactionID = Guid.NewGuid().ToString("N");
                product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + product.definition.storeSpecificId + "\"}";
                if (product.definition.type != ProductType.Consumable) _owned.Add(product.definition.id);
                Deliver(product);
            });
        }

        void Deliver(Product product)
        {
            if (_listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending) _unconfirmed.Add(product);
        }

        public void ConfirmPendingPurchase(Product product) { if (product != null) _unconfirmed.Remove(product); }

        public T GetExtension<T>() where T : IStoreExtension => this is T ext ? ext : default;

        /// <summary>On the next frame, hands every owned non-consumable again to ProcessPurchase, then reports success.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            Engine.NextFrame(() =>
            {
                foreach (var p in products.all.Where(p => _owned.Contains(p.definition.id))) Deliver(p);
                callback?.Invoke(true);
            });
        }
    }
}
