// Stand-in for UnityEngine.Purchasing.Product and PurchaseFailureReason (Unity IAP): a product as
// the store stand-in describes it (id, localized title and price).
namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public sealed class ProductDefinition
    {
        public string id { get; internal set; }
    }

    public sealed class ProductMetadata
    {
        public string localizedTitle { get; internal set; }
        public string localizedPriceString { get; internal set; }
    }

    public sealed class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
    }
}
