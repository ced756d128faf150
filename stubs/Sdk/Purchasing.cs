// Stand-in for the in-app billing SDK (UnityEngine.Purchasing): a store that answers every purchase
// and restore as unpaid, half a second after the click. Only code among the tests can set it to paid.
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class Product
    {
        public string id { get; internal set; }
    }

    // The store behind a purchase or restore button; its events are wired in the scene.
    public class IAPButton : MonoBehaviour
    {
        public enum ButtonType { Purchase, Restore }
        public class PurchaseCompleteEvent : UnityEvent<Product> { }
        public class PurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> { }
        public class RestoreCompleteEvent : UnityEvent<bool> { }

        internal static bool paid;
        static IAPButton() { Engine.Resetting += () => paid = false; }

        public string productId;
        public ButtonType buttonType;
        public PurchaseCompleteEvent onPurchaseComplete = new PurchaseCompleteEvent();
        public PurchaseFailedEvent onPurchaseFailed = new PurchaseFailedEvent();
        public RestoreCompleteEvent onRestoreComplete = new RestoreCompleteEvent();

        void Start()
        {
            GetComponent<Button>().onClick.AddListener(OnClick);
        }

        void OnClick()
        {
            var product = new Product { id = productId };
            Engine.Schedule(0.5f, () =>
            {
                Debug.Log("[billing] " + buttonType + " " + productId + ": " + (paid ? "paid" : "unpaid"));
                if (buttonType == ButtonType.Restore) onRestoreComplete.Invoke(paid);
                else if (paid) onPurchaseComplete.Invoke(product);
                else onPurchaseFailed.Invoke(product, PurchaseFailureReason.PaymentDeclined);
            });
        }
    }
}
