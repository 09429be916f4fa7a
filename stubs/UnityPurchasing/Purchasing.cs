// Stand-in for Unity IAP (namespaces UnityEngine.Purchasing, UnityEngine.Purchasing.Security) (store replaced; see README).
// The store answers UNPAID: a purchase fails (reason StoreStandIn.FailureReason) at the next frame. Only a test's own call
// of StoreStandIn.PaysForTest = true makes it complete; nothing in the game or the example sets it.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public class Product
    {
        internal Product() { }
    }

    public static class StoreStandIn
    {
        public static bool PaysForTest;
        public static PurchaseFailureReason FailureReason = PurchaseFailureReason.PurchasingUnavailable;
        public static readonly List<string> Purchases = new List<string>();
        static StoreStandIn()
        {
            EngineLoop.ResetHooks += () => { PaysForTest = false; FailureReason = PurchaseFailureReason.PurchasingUnavailable; Purchases.Clear(); };
        }
    }

    public class ProductCatalog
    {
        public static ProductCatalog LoadDefaultCatalog() => new ProductCatalog();
    }

    public class CodelessIAPStoreListener
    {
        static CodelessIAPStoreListener instance;
        static CodelessIAPStoreListener() { EngineLoop.ResetHooks += () => instance = null; }
        public static CodelessIAPStoreListener Instance => instance ??= new CodelessIAPStoreListener();

        // No store is reachable unless a test makes it pay.
        public static bool initializationComplete => instance != null && StoreStandIn.PaysForTest;

        // The answer reaches every active IAPButton for the product at the next frame.
        public void InitiatePurchase(string productID)
        {
            StoreStandIn.Purchases.Add(productID);
            bool paid = StoreStandIn.PaysForTest;
            var reason = StoreStandIn.FailureReason;
            var product = new Product();
            SdkQueue.NextFrame(() =>
            {
                foreach (var o in Object.FindObjectsOfType(typeof(IAPButton)))
                    if (o is IAPButton b && b.isActiveAndEnabled && b.productId == productID)
                    {
                        if (paid) b.onPurchaseComplete.Invoke(product);
                        else b.onPurchaseFailed.Invoke(product, reason);
                    }
            });
        }
    }

    [RequireComponent(typeof(Button))]
    public class IAPButton : MonoBehaviour
    {
        public enum ButtonType { Purchase, Restore }
        [Serializable] public class OnPurchaseCompletedEvent : UnityEvent<Product> { }
        [Serializable] public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> { }

        public string productId;
        public ButtonType buttonType = ButtonType.Purchase;
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        // As in Unity IAP, a purchase button buys its product when its Button is clicked.
        void Start()
        {
            var button = GetComponent<Button>();
            if (buttonType == ButtonType.Purchase && button) button.onClick.AddListener(PurchaseProduct);
        }

        public void PurchaseProduct()
        {
            if (buttonType == ButtonType.Purchase) CodelessIAPStoreListener.Instance.InitiatePurchase(productId);
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    internal static class NamespaceAnchor { }
}
