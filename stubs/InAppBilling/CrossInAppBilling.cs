// Stand-in for Plugin.InAppBilling (the store's billing plugin), compiled into 001's project
// so that it hands out 001's own CydeBex.InAppBillingProduct and CydeBex.InAppBillingPurchase.
// It is a store that answers unpaid: it knows the product "pro1year", has no purchases but those
// a test adds with AddPurchase, and cannot take payment, so PurchaseAsync always fails.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CydeBex;

namespace Plugin.InAppBilling
{
    public static class CrossInAppBilling
    {
        public static InAppBillingImplementation Current { get; } = new InAppBillingImplementation();
    }

    public class InAppBillingImplementation
    {
        readonly List<InAppBillingPurchase> purchases = new List<InAppBillingPurchase>();

        public Task<bool> ConnectAsync()
        {
            return Task.FromResult(true);
        }

        public Task DisconnectAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The store's products among productIds; the store knows only "pro1year".
        /// </summary>
        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
        {
            var products = new List<InAppBillingProduct>();
            if (itemType == ItemType.Subscription && productIds != null && productIds.Contains("pro1year"))
            {
                products.Add(new InAppBillingProduct
                {
                    ProductId = "pro1year",
                    Name = "Pool Math Premium (1 Year)",
                    LocalizedPrice = "$4.99",
                    CurrencyCode = "USD"
                });
            }
            return Task.FromResult<IEnumerable<InAppBillingProduct>>(products);
        }

        /// <summary>
        /// The purchases added with AddPurchase, whatever the item type; none otherwise.
        /// </summary>
        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            lock (purchases)
            {
                return Task.FromResult<IEnumerable<InAppBillingPurchase>>(purchases.ToList());
            }
        }

        /// <summary>
        /// Never completes a purchase: this store cannot take payment.
        /// </summary>
        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase)
        {
            if (productId != "pro1year")
            {
                throw new InAppBillingPurchaseException(PurchaseError.InvalidProduct, "Unknown product: " + productId);
            }
            throw new InAppBillingPurchaseException(PurchaseError.BillingUnavailable, "The store cannot take payment.");
        }

        /// <summary>
        /// Marks the added purchase with this token acknowledged; false when there is none.
        /// </summary>
        public Task<bool> AcknowledgePurchaseAsync(string purchaseToken)
        {
            lock (purchases)
            {
                var purchase = purchases.FirstOrDefault(p => p.PurchaseToken == purchaseToken);
                if (purchase == null)
                {
                    return Task.FromResult(false);
                }
                purchase.IsAcknowledged = true;
                return Task.FromResult(true);
            }
        }

        /// <summary>
        /// For tests only: a purchase that GetPurchasesAsync will report from now on.
        /// </summary>
        public void AddPurchase(InAppBillingPurchase purchase)
        {
            if (purchase == null)
            {
                throw new ArgumentNullException(nameof(purchase));
            }

            lock (purchases)
            {
                purchases.Add(purchase);
            }
        }
    }
}
