// The store behind the Unity IAP stand-in (this is not a Unity type): every purchase answers
// unpaid (PaymentDeclined) on the next frame; only a test's own SucceedNextPurchaseForTest makes
// the next one succeed, once. Prices come from a small fixed table by product id.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Stubs
{
    public static class Store
    {
        private static readonly Dictionary<string, (string title, string price)> catalog = new Dictionary<string, (string, string)>
        {
            { "lives", ("50 Lives", "$0.99") },
            { "infinitelife24h", ("Infinite lives 24h", "$1.99") },
            { "removeads", ("Remove ads", "$2.99") },
            { "removeadspremium", ("Remove ads premium", "$4.99") },
            { "unlimitedpass3h", ("Unlimited pass 3h", "$0.99") },
            { "unlimitedpass6h", ("Unlimited pass 6h", "$1.49") },
            { "unlimitedpass12h", ("Unlimited pass 12h", "$1.99") },
            { "unlimitedpass24h", ("Unlimited pass 24h", "$2.99") },
        };

        private static bool succeedNext;
        private static List<(int frame, Action answer)> pending = new List<(int, Action)>();

        static Store()
        {
            Engine.Updating += Tick;
            Engine.Resetting += () => { succeedNext = false; pending.Clear(); };
        }

        /// <summary>Test hook: the next purchase is paid, once.</summary>
        public static void SucceedNextPurchaseForTest() { succeedNext = true; }

        internal static Product GetProduct(string id)
        {
            id = id ?? "";
            catalog.TryGetValue(id.ToLowerInvariant(), out var entry);
            return new Product
            {
                definition = new ProductDefinition { id = id },
                metadata = new ProductMetadata { localizedTitle = entry.title ?? id, localizedPriceString = entry.price ?? "" },
            };
        }

        internal static void Purchase(IAPButton button)
        {
            Product product = GetProduct(button.productId);
            bool paid = succeedNext;
            succeedNext = false;
            pending.Add((Engine.FrameCount, () =>
            {
                if (!button) return;
                if (paid)
                {
                    Debug.Log("[Store] purchase " + product.definition.id + ": paid");
                    button.onPurchaseComplete.Invoke(product);
                }
                else
                {
                    Debug.Log("[Store] purchase " + product.definition.id + ": failed " + PurchaseFailureReason.PaymentDeclined);
                    button.onPurchaseFailed.Invoke(product, PurchaseFailureReason.PaymentDeclined);
                }
            }));
        }

        private static void Tick()
        {
            foreach (var item in pending.ToArray())
            {
                if (item.frame >= Engine.FrameCount) continue;
                pending.Remove(item);
                try { item.answer(); }
                catch (Exception e) { Engine.ReportException(e); }
            }
        }
    }
}
