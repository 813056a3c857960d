/*
 * Start builds the store catalog of the four product ids and starts Unity IAP, which answers
 * asynchronously through OnInitialized or OnInitializeFailed. Only a successful OnInitialized
 * stores the controller and extension provider. Buy and RestorePurchases check for both and only
 * log until then. Every purchase, new or restored, ends in ProcessPurchase, which changes saved
 * data by product id, saves PlayerPrefs, raises the event with the id and marks the transaction
 * complete.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace BaaBaaPlane
{
    /// <summary>
    /// 内购
    /// Wraps Unity IAP. A successful purchase is credited here (gold packs add their gold, fighter 3
    /// is unlocked and saved) before PurchaseSuccessEvent tells the panels, which only show the tip.
    /// </summary>
    public class Purchaser : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// Awake assigns it, so when more than one Purchaser wakes, Instance returns the last one.
        /// </summary>
        private static Purchaser _Instance = null;

        /// <summary>
        /// These ids are both registered in Start and compared in ProcessPurchase. They are static
        /// fields rather than constants, so changing one after Start makes ProcessPurchase stop
        /// matching the registered product.
        /// </summary>
        public static string kProductIDGold1 = "gold_1";
        public static string kProductIDGold5 = "gold_5";
        public static string kProductIDGold20 = "gold_20";
        public static string kProductIDFighter3 = "fighter_3";

        /// <summary>
        /// Both stay null until OnInitialized runs, and stay null for good if initialization fails.
        /// </summary>
        private IStoreController m_StoreController;
        private IExtensionProvider m_StoreExtensionProvider;

        public event Action<string> PurchaseSuccessEvent;

        public static Purchaser Instance
        {
            get
            {
                return _Instance;
            }
        }

        private void Awake()
        {
            _Instance = this;
        }

        private void Start()
        {
            // The gold packs are consumable, so they can be bought again and again. The fighter is
            // non-consumable, so the store keeps its ownership and a restore can deliver it again.
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            builder.AddProduct(kProductIDGold1, ProductType.Consumable);
            builder.AddProduct(kProductIDGold5, ProductType.Consumable);
            builder.AddProduct(kProductIDGold20, ProductType.Consumable);
            builder.AddProduct(kProductIDFighter3, ProductType.NonConsumable);
            // Initialization does not finish here. A Buy called before the callback arrives only
            // logs and returns.
            UnityPurchasing.Initialize(this, builder);
        }

        private bool IsInitialized()
        {
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }

        public void Buy(string productId)
        {
            if (!IsInitialized())
            {
                Debug.Log("Purchaser: 商店未初始化，无法购买 " + productId);
                return;
            }

            Product product = m_StoreController.products.WithID(productId);
            // WithID gives null for an id that is not in the catalog. Even when this branch starts
            // a purchase, the result arrives later, in ProcessPurchase or OnPurchaseFailed.
            if (product != null && product.availableToPurchase)
            {
                Debug.Log("Purchaser: 购买 " + productId);
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("Purchaser: 商品不可购买 " + productId);
            }
        }

        /// <summary>
        /// Restored products come back through ProcessPurchase, like new purchases.
        /// </summary>
        public void RestorePurchases()
        {
            if (!IsInitialized())
            {
                Debug.Log("Purchaser: 商店未初始化，无法恢复购买");
                return;
            }

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) =>
            {
                Debug.Log("Purchaser: 恢复购买结果 " + result);
            });
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            Debug.Log("Purchaser: 商店初始化成功");
            m_StoreController = controller;
            m_StoreExtensionProvider = extensions;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("Purchaser: 商店初始化失败 " + error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            string productId = args.purchasedProduct.definition.id;
            Debug.Log("Purchaser: 购买成功 " + productId);

            // For example, gold_5 adds 5000 through UpdateUserGold, which saves the new total and
            // raises GoldUpdateEvent with it. An id not listed here changes nothing, but it still
            // reaches the save and the event.
            if (productId == kProductIDGold1)
            {
                UserDataMgr.Instance.UpdateUserGold(1000);
            }
            else if (productId == kProductIDGold5)
            {
                UserDataMgr.Instance.UpdateUserGold(5000);
            }
            else if (productId == kProductIDGold20)
            {
                UserDataMgr.Instance.UpdateUserGold(20000);
            }
            else if (productId == kProductIDFighter3)
            {
                // A restore of an unlocked fighter keeps the class it has reached.
                if (UserDataMgr.Instance.GetPlayerClass(3) < 1)
                {
                    UserDataMgr.Instance.UpdatePlayerClass(3, 1);
                }
            }
            PlayerPrefs.Save();

            if (PurchaseSuccessEvent != null)
            {
                PurchaseSuccessEvent(productId);
            }
            // Complete tells the store that the product has been delivered, so the store does not
            // hand the same transaction back on a later launch.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.Log("Purchaser: 购买失败 " + (product != null ? product.definition.id : "null") + " " + failureReason);
        }
    }
}
