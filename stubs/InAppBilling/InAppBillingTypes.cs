// Stand-in for Plugin.InAppBilling: the enums, the verification callback and the purchase
// error that the app's subscription code uses.
using System;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType
    {
        InAppPurchase,
        Subscription
    }

    public enum PurchaseState
    {
        Unknown,
        Purchased,
        Purchasing,
        Canceled,
        Restored,
        Deferred
    }

    public enum PurchaseError
    {
        BillingUnavailable,
        InvalidProduct
    }

    /// <summary>
    /// Asked to check a purchase's signed receipt.
    /// </summary>
    public interface IInAppBillingVerifyPurchase
    {
        Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null);
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error, string message)
            : base(message)
        {
            PurchaseError = error;
        }

        public PurchaseError PurchaseError { get; }
    }
}
