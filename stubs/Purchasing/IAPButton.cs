// Stand-in for UnityEngine.Purchasing.IAPButton (Unity IAP, codeless button): a click on its
// Button asks the store stand-in (Stubs.Store) to buy productId; the answer comes a frame later
// through onPurchaseComplete or onPurchaseFailed.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
    [RequireComponent(typeof(Button))]
    public class IAPButton : MonoBehaviour
    {
        [Serializable] public class OnPurchaseCompletedEvent : UnityEvent<Product> { }

        /// <summary>UnityEvent&lt;Product, PurchaseFailureReason&gt; in Unity; the Events stand-in has no
        /// two-argument UnityEvent, so this one keeps its listeners as Actions.</summary>
        [Serializable]
        public class OnPurchaseFailedEvent : UnityEventBase
        {
            public void AddListener(Action<Product, PurchaseFailureReason> call) { Add(call); }
            public void RemoveListener(Action<Product, PurchaseFailureReason> call) { Remove(call); }
            public void Invoke(Product product, PurchaseFailureReason reason)
            {
                InvokePersistent(new object[] { product, reason });
                foreach (Delegate d in Calls()) ((Action<Product, PurchaseFailureReason>)d)(product, reason);
            }
        }

        public string productId;
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        private void Start()
        {
            Button button = GetComponent<Button>();
            if (button) button.onClick.AddListener(PurchaseProduct);
        }

        public void PurchaseProduct() { Stubs.Store.Purchase(this); }
    }
}
