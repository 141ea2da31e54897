/*
 * Contract for subscribing, restoring a subscription, fetching product details as the in-app
 * billing plugin's product type, and verifying a purchase from signed data and a signature.
 */
using Plugin.InAppBilling;
using System.Threading.Tasks;

namespace CydeBex
{
    public interface ISubscriptionService
    {
        Task<bool> RestoreSubscription(bool nonInteractive = false);
        Task<bool> Subscribe();

        Task<InAppBillingProduct> GetProductInfo();
        /// <summary>
        /// The product and transaction identifiers are optional and default to null.
        /// </summary>
        Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null);
    }
}
