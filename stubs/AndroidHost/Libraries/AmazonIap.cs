// Stand-in for the Amazon In-App Purchasing API that 003's SubscriptionService uses on devices
// installed from the Amazon Appstore (StandInDevice.InstallerPackageName "com.amazon.venezia").
// This store answers unpaid: it knows the product "pro1year", has no receipts but those a test
// adds with AddTestReceipt (no app code calls it), and cannot take payment, so a purchase answers
// with no receipt. Answers reach the listener on the main loop.
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidHost;
using Com.Amazon.Device.Iap.Model;

namespace Com.Amazon.Device.Iap
{
    /// <summary>
    /// PurchasingService keeps one static listener and a locked receipt list, and each request
    /// method hands its response to Answer, which throws when no listener is registered and
    /// otherwise posts the delivery to the device loop.
    /// </summary>
    public interface IPurchasingListener
    {
        void OnProductDataResponse(ProductDataResponse response);

        void OnPurchaseResponse(PurchaseResponse response);

        void OnPurchaseUpdatesResponse(PurchaseUpdatesResponse response);

        void OnUserDataResponse(UserDataResponse response);
    }

    public static class PurchasingService
    {
        static readonly object gate = new object();
        static readonly List<Receipt> receipts = new List<Receipt>();
        static IPurchasingListener listener;

        public static void RegisterListener(Android.Content.Context context, IPurchasingListener purchasingListener)
        {
            listener = purchasingListener;
        }

        public static void GetProductData(ICollection<string> skus)
        {
            var products = new Dictionary<string, Product>();
            if (skus.Contains("pro1year"))
            {
                products["pro1year"] = new Product("pro1year", "Pool Math Premium (1 Year)", "$4.99", ProductType.Subscription);
            }
            Answer(l => l.OnProductDataResponse(new ProductDataResponse(products)));
        }

        /// <summary>
        /// The store cannot take payment: the answer carries no receipt.
        /// </summary>
        public static void Purchase(string sku)
        {
            Answer(l => l.OnPurchaseResponse(new PurchaseResponse(null)));
        }

        /// <summary>
        /// The reset argument is ignored, so every call reports all test receipts, unlike the
        /// Amazon SDK, where false asks only for updates since the last call.
        /// </summary>
        public static void GetPurchaseUpdates(bool reset)
        {
            List<Receipt> all;
            lock (gate)
            {
                all = receipts.ToList();
            }
            Answer(l => l.OnPurchaseUpdatesResponse(new PurchaseUpdatesResponse(all)));
        }

        /// <summary>
        /// For tests only: a receipt that GetPurchaseUpdates reports from now on (until the
        /// device boots again).
        /// </summary>
        public static void AddTestReceipt(string sku, DateTime purchaseDateUtc, ProductType productType = ProductType.Subscription)
        {
            var ms = (long)(purchaseDateUtc.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
            lock (gate)
            {
                receipts.Add(new Receipt(sku, productType, new Java.Util.Date(ms), null));
            }
        }

        internal static void Reset()
        {
            lock (gate)
            {
                receipts.Clear();
            }
            listener = null;
        }

        static void Answer(Action<IPurchasingListener> deliver)
        {
            var target = listener ?? throw new InvalidOperationException("No purchasing listener is registered.");
            StandInDevice.Post(() => deliver(target));
        }
    }
}

namespace Com.Amazon.Device.Iap.Model
{
    public enum ProductType
    {
        Consumable,
        Entitled,
        Subscription,
    }

    public class Product : Java.Lang.Object
    {
        internal Product(string sku, string title, string price, ProductType productType)
        {
            Sku = sku;
            Title = title;
            Price = price;
            ProductType = productType;
        }

        public string Sku { get; }

        public string Title { get; }

        public string Price { get; }

        public ProductType ProductType { get; }
    }

    public class Receipt : Java.Lang.Object
    {
        internal Receipt(string sku, ProductType productType, Java.Util.Date purchaseDate, Java.Util.Date cancelDate)
        {
            Sku = sku;
            ProductType = productType;
            PurchaseDate = purchaseDate;
            CancelDate = cancelDate;
        }

        public string Sku { get; }

        public ProductType ProductType { get; }

        public Java.Util.Date PurchaseDate { get; }

        public Java.Util.Date CancelDate { get; }
    }

    public class ProductDataResponse : Java.Lang.Object
    {
        internal ProductDataResponse(IDictionary<string, Product> productData)
        {
            ProductData = productData;
        }

        public IDictionary<string, Product> ProductData { get; }
    }

    public class PurchaseResponse : Java.Lang.Object
    {
        internal PurchaseResponse(Receipt receipt)
        {
            Receipt = receipt;
        }

        public Receipt Receipt { get; }
    }

    public class PurchaseUpdatesResponse : Java.Lang.Object
    {
        internal PurchaseUpdatesResponse(IList<Receipt> receipts)
        {
            Receipts = receipts;
        }

        public IList<Receipt> Receipts { get; }
    }

    /// <summary>
    /// This is empty in the stub, while the Amazon SDK's user data response carries the user, the
    /// marketplace and a request status.
    /// </summary>
    public class UserDataResponse : Java.Lang.Object
    {
    }
}
