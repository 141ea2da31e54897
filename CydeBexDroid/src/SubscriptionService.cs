/*
 * Routes subscription calls to one of two backends. Amazon installs, or installs with no installer
 * recorded on an Amazon-made device, use the Amazon in-app purchasing SDK; all others use
 * SharedSubscriptionService. Each Amazon request makes a fresh TaskCompletionSource and fires the
 * SDK call. The registered listener completes that source when the SDK answers, so the request can
 * be awaited. A matching uncancelled subscription receipt is turned into the time left until its
 * next yearly expiry and passed to SubscriptionHelper.HandleInAppPurchase.
 */
using Plugin.InAppBilling;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using CydeBex.Droid;
using PoolMath;
using Com.Amazon.Device.Iap;
using Com.Amazon.Device.Iap.Model;
using Android.Content;
using Android.App;
using System.Linq;
using Android.OS;

[assembly: Dependency(typeof(SubscriptionService))]
namespace CydeBex.Droid
{
    public class SubscriptionService : ISubscriptionService {

        /// <summary>
        /// Stays null until the first read, so the installer check runs once per instance.
        /// </summary>
        bool? isAmazon; 
        public bool IsAmazon {
            get {
                if (isAmazon == null) {
                    var pm = Android.App.Application.Context.PackageManager;
                    var installer = pm.GetInstallerPackageName(Android.App.Application.Context.PackageName);
                    // The installer name decides when it is known, so any other store gives false
                    // whatever the maker. A null installer falls back to the device manufacturer,
                    // so an Amazon-made device with no recorded installer gives true.
                    isAmazon = installer?.StartsWith("com.amazon", StringComparison.OrdinalIgnoreCase) ?? Android.OS.Build.Manufacturer.StartsWith("amazon", StringComparison.OrdinalIgnoreCase);
                }
                return isAmazon.Value;
            }
        }

        SharedSubscriptionService sharedSvc;
        public SharedSubscriptionService SharedService {
            get {
                if (sharedSvc == null) {
                    sharedSvc = new SharedSubscriptionService();
                }
                return sharedSvc;
            }
        }

        /// <summary>
        /// This is static, so the listener is registered with PurchasingService once per process
        /// and shared by every SubscriptionService instance.
        /// </summary>
        static AmazonSubscriptionService amazonService;
        static AmazonSubscriptionService AmazonService {
            get {
                if (amazonService == null) {
                    amazonService = new AmazonSubscriptionService(Android.App.Application.Context);
                }
                return amazonService;
            }
        }

        public Task<InAppBillingProduct> GetProductInfo()
        {
            if (IsAmazon == false) {
                return SharedService.GetProductInfo();
            }
            return AmazonService.GetProductInfo();
        }

        public Task<bool> RestoreSubscription(bool nonInteractive = false)
        {
            if (IsAmazon == false) {
                return SharedService.RestoreSubscription(nonInteractive);
            }
            return AmazonService.Restore();
        }

        public Task<bool> Subscribe()
        {
            if (IsAmazon == false) {
                return SharedService.Subscribe();
            }
            return AmazonService.Subscribe();
        }

        /// <summary>
        /// On Amazon this returns an already completed true task; only the shared service looks at
        /// the signed data.
        /// </summary>
        public Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null)
        {
            if (IsAmazon == false) {
                return SharedService.VerifyPurchase(signedData, signature, productId, transactionId);
            }
            return Task.FromResult(true);
        }

        public class AmazonSubscriptionService {
            /// <summary>
            /// Each field holds the source of the latest request of its kind. The listener
            /// completes whichever source is current when the SDK answers.
            /// </summary>
            TaskCompletionSource<ProductDataResponse> tcsProductDataResponse;
            TaskCompletionSource<PurchaseResponse> tcsPurchaseResponse;
            TaskCompletionSource<PurchaseUpdatesResponse> tcsPurchaseUpdatesResponse;
            AmazonPurchasingListener listener = new AmazonPurchasingListener();

            public AmazonSubscriptionService(Context context) {
                listener = new AmazonPurchasingListener();
                // TrySetResult ignores a second response on a source that is already completed
                // instead of throwing.
                listener.ProductDataResponseHandler = data => tcsProductDataResponse?.TrySetResult(data);
                listener.PurchaseResponseHandler = data => tcsPurchaseResponse?.TrySetResult(data);
                listener.PurchaseUpdatesResponseHandler = data => tcsPurchaseUpdatesResponse?.TrySetResult(data);
                PurchasingService.RegisterListener(context, listener);
            }
            
            public async Task<InAppBillingProduct> GetProductInfo()
            {
                tcsProductDataResponse = new TaskCompletionSource<ProductDataResponse>();
                var skuList = new List<string>();
                skuList.Add("pro1year");
                skuList.Add("pro");
                PurchasingService.GetProductData(skuList);
                var response = await tcsProductDataResponse.Task;
                // ProductData is keyed by SKU. The first value in dictionary order whose SKU is
                // pro1year or pro is taken, not the first in skuList order.
                var product = response.ProductData.Values.FirstOrDefault(p => (p.Sku == "pro1year") || (p.Sku == "pro"));
                return new InAppBillingProduct {
                    Name = product.Title,
                    LocalizedPrice = product.Price,
                    ProductId = product.Sku
                };
            }
            public async Task<bool> Subscribe()
            {
                // Restoring first means an existing uncancelled subscription returns true without
                // starting a new purchase.
                var result = await Restore();
                if (result == true) {
                    return true;
                }
                tcsPurchaseResponse = new TaskCompletionSource<PurchaseResponse>();
                PurchasingService.Purchase("pro1year");
                var response = await tcsPurchaseResponse.Task;
                var receipt = response.Receipt;
                // A receipt for either SKU is accepted, but only as an uncancelled subscription.
                if (receipt?.Sku == "pro" || receipt?.Sku == "pro1year") {
                    if (receipt.ProductType == ProductType.Subscription && receipt.CancelDate == null) {
                        // Expiry starts at the purchase date and moves forward a year at a time
                        // until it is in the future. A purchase made 2.3 years ago gives an expiry
                        // 0.7 years ahead.
                        var expirationDate = DateTimeExtensions.DateTimeFromEpochMs(receipt.PurchaseDate.Time);
                        while (expirationDate < DateTime.UtcNow) {
                            expirationDate = expirationDate.AddYears(1);
                        }
                        var timeLeft = expirationDate - DateTime.UtcNow;
                        await SubscriptionHelper.HandleInAppPurchase(timeLeft);
                        return true;
                    }
                }
                return false;
            }

            public async Task<bool> Restore(bool nonInteractive = false)
            {
                tcsPurchaseUpdatesResponse = new TaskCompletionSource<PurchaseUpdatesResponse>();
                // Passing false asks the SDK for purchase updates since the last such call, not
                // the full history.
                PurchasingService.GetPurchaseUpdates(false);
                var response = await tcsPurchaseUpdatesResponse.Task;
                // Returns true at the first receipt that is an uncancelled pro or pro1year
                // subscription; later receipts are not looked at.
                foreach (var receipt in response.Receipts) {
                    if (receipt.Sku == "pro" || receipt.Sku == "pro1year") {
                        if (receipt.ProductType == ProductType.Subscription && receipt.CancelDate == null) {
                            var expirationDate = DateTimeExtensions.DateTimeFromEpochMs(receipt.PurchaseDate.Time);
                            while (expirationDate < DateTime.UtcNow) {
                                expirationDate = expirationDate.AddYears(1);
                            }
                            var timeLeft = expirationDate - DateTime.UtcNow;
                            await SubscriptionHelper.HandleInAppPurchase(timeLeft);
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Java-backed listener the Amazon SDK calls. Each callback forwards its response to the
        /// matching handler, and a response with no handler assigned is dropped.
        /// </summary>
        public class AmazonPurchasingListener : Java.Lang.Object, IPurchasingListener {
            public System.Action<ProductDataResponse> ProductDataResponseHandler { get; set; }
            public System.Action<PurchaseResponse> PurchaseResponseHandler { get; set; }
            public System.Action<PurchaseUpdatesResponse> PurchaseUpdatesResponseHandler { get; set; }
            public System.Action<UserDataResponse> UserDataResponseHandler { get; set; }

            public void OnProductDataResponse(ProductDataResponse response)
            {
                this.ProductDataResponseHandler?.Invoke(response);
            }

            public void OnPurchaseResponse(PurchaseResponse response)
            {
                this.PurchaseResponseHandler?.Invoke(response);
            }

            public void OnPurchaseUpdatesResponse(PurchaseUpdatesResponse response)
            {
                this.PurchaseUpdatesResponseHandler?.Invoke(response);
            }

            public void OnUserDataResponse(UserDataResponse response)
            {
                this.UserDataResponseHandler?.Invoke(response);
            }
        }
    }
}
