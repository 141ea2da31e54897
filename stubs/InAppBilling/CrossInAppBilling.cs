// Stand-in for Plugin.InAppBilling (the store's billing plugin), compiled into 001's project
// so that it hands out 001's own CydeBex.InAppBillingProduct and CydeBex.InAppBillingPurchase.
// It is a store that answers unpaid: it knows the product "pro1year", has no purchases but those
// a test adds with AddPurchase, and cannot take payment, so PurchaseAsync always fails.
// A test running the app in another process adds them by writing store-purchases.json (a JSON
// array of InAppBillingPurchase) in the device folder: only a test writes that file, never the app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CydeBex;
using Newtonsoft.Json;
using Xamarin.Essentials;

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
        /// The purchases added with AddPurchase or the test's file, whatever the item type; none otherwise.
        /// </summary>
        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            var file = Path.Combine(Path.GetDirectoryName(FileSystem.AppDataDirectory), "store-purchases.json");
            var written = File.Exists(file) ? JsonConvert.DeserializeObject<List<InAppBillingPurchase>>(File.ReadAllText(file)) : new List<InAppBillingPurchase>();
            lock (purchases)
            {
                purchases.AddRange(written.Where(w => !purchases.Any(p => p.PurchaseToken == w.PurchaseToken)).ToList());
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
