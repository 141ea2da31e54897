/*
 * Decides whether the user has a premium subscription and records purchases.
 * GetSubscriptionTimeLeft turns store purchases into remaining time. HandleInAppPurchase then
 * stores now plus that time as the expiry in AppSettings, reports the days to the server and
 * broadcasts SubscriptionChanged. IsSubscribed reads that expiry, and login, logout and
 * SubscriptionChanged messages set a dirty flag that steers whether it rereads settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.InAppBilling;
using PoolMath.Data;
using Xamarin.Forms;

namespace CydeBex
{
    public class SubscriptionHelper
    {
        public const string SUBSCRIPTION_PRODUCT_ID = "pro1year";

        /// <summary>
        /// Starts true so the first IsSubscribed read goes to settings.
        /// </summary>
        static bool isSubscriptionStateDirty = true;
        static bool isSubscribed = false;

        static SubscriptionHelper()
        {
            // Runs once, before the class is first used, so messages sent before then do not mark
            // the state dirty.
            MessagingService.Subscribe(MessageType.SubscriptionChanged, Service, () =>
            {
                isSubscriptionStateDirty = true;
            });
            MessagingService.Subscribe(MessageType.LoggedIn, Service, () =>
            {
                isSubscriptionStateDirty = true;
            });
            MessagingService.Subscribe(MessageType.LoggedOut, Service, () =>
            {
                isSubscriptionStateDirty = true;
            });
        }

        public static void Init()
        {
            var now = DateTime.UtcNow;
        }

        /// <summary>
        /// Free users may keep one log of each type: once the logs hold one of this type, asks to
        /// subscribe (Subscribe opens SubscribePage) and answers false, so no new log page opens.
        /// </summary>
        public static async Task<bool> MayAddLog(IEnumerable<Log> logs, string logType)
        {
            if (IsSubscribed || !logs.Any(l => l.Type == logType))
            {
                return true;
            }

            if (await DialogService.DisplayAlert("Premium Subscription Required", "To store unlimited logs, please subscribe to Pool Math Premium.", "Subscribe", "Cancel"))
            {
                App.Instance.HideDrawer();
                await App.Instance.NavigateTo(new SubscribePage(), true);
            }

            return false;
        }

        public static bool IsSubscribed
        {
            get
            {
                if (!isSubscriptionStateDirty)
                {
                    return isSubscribed;
                }

                try
                {
                    if (AppSettings.Instance.SubscriptionExpires == null)
                    {
                        return false;
                    }

                    // One day of grace applies: an expiry 23 hours ago still counts, but one 25
                    // hours ago does not. While the state is dirty, this path returns without
                    // clearing the flag, so every read rereads settings.
                    return AppSettings.Instance.SubscriptionExpires.Value.AddDays(1) >= DateTime.UtcNow;
                }
                catch (Exception ex)
                {
                    EventService.LogException(ex);
                }

                // Reached only when reading settings throws. The error is logged, the flag is
                // cleared and the cached field is returned.
                isSubscriptionStateDirty = false;
                return isSubscribed;
            }
        }

        public static DateTime? ExpiryDate
        {
            get
            {
                try
                {
                    // Null when no expiry is stored or when reading settings throws; the exception
                    // is logged.
                    return AppSettings.Instance.SubscriptionExpires;
                }
                catch (Exception ex)
                {
                    EventService.LogException(ex);
                }

                return null;
            }
        }

        public static Task<bool> CheckPurchases() 
        {
            // Only Android restores automatically. Elsewhere the answer is false without calling
            // the service.
            if (Device.RuntimePlatform != Device.Android)
            {
                return Task.FromResult(false);
            }

            EventService.Track(EventService.EventType.AutoSubscriptionRestoreAttempt);

            return Service.RestoreSubscription(true);
        }

        public static async Task<TimeSpan> GetSubscriptionTimeLeft(IEnumerable<InAppBillingPurchase> purchases)
        {
            if (purchases == null)
            {
                return TimeSpan.Zero;
            }

            var totalTime = TimeSpan.Zero;

            foreach (var purchase in purchases)
            {
                EventService.Log("Found Purchase: {0}, {1}, {2}", purchase.ProductId, purchase.Id, purchase.TransactionDateUtc);

                // Canceled, restored and still-purchasing entries are skipped; every other state
                // counts.
                if (purchase.State == PurchaseState.Canceled || purchase.State == PurchaseState.Restored || purchase.State == PurchaseState.Purchasing)
                {
                    EventService.Log("   Purchase State Invalid: {0} (skipping)", purchase.State);
                    continue;
                }

                // The product match ignores case, so "PRO1YEAR" is accepted.
                if (!purchase.ProductId.Equals(SUBSCRIPTION_PRODUCT_ID, StringComparison.OrdinalIgnoreCase))
                {
                    EventService.Log("   Wrong Product ID: {0} (skipping)", purchase.ProductId);
                    continue;
                }

                DateTime endTime;

                if (Device.RuntimePlatform == Device.Android)
                {
                    // On Android the end comes from DataClient.VerifyGoogleReceipt. With no
                    // expiration, MinValue plus the grace day is in the past, so the purchase
                    // counts as expired.
                    var purchaseInfo = await DataClient.Instance.VerifyGoogleReceipt(SUBSCRIPTION_PRODUCT_ID, purchase.PurchaseToken);

                    endTime = purchaseInfo.Expiration ?? DateTime.MinValue;
                }
                else
                {
                    // Elsewhere the end is one year after the transaction.
                    endTime = purchase.TransactionDateUtc.AddYears(1);
                }

                // add daily grace
                endTime = endTime.AddDays(1);

                if (endTime > DateTime.UtcNow)
                {
                    var remaining = endTime - DateTime.UtcNow;

                    EventService.Log("    Has Time Left: {0}", remaining);

                    if (remaining > TimeSpan.Zero)
                    {
                        // Times are summed, not maxed: two purchases with 30 days left each give
                        // 60 days.
                        totalTime = totalTime.Add(remaining);
                    }
                }
                else
                {
                    EventService.Log("    Expired: {0} (skipping)", endTime);
                }
            }

            // Analytics reporting cannot affect the result. Any failure, such as two purchases
            // with the same Id colliding as keys, is swallowed.
            try
            {
                var props = new Dictionary<string, string>
                {
                    { "platform", Device.RuntimePlatform },
                    { "timeLeftDays", totalTime.TotalDays.ToString() }
                };

                foreach (var purchase in purchases)
                {
                    props.Add("purchase-" + purchase.Id, string.Format("{0} - {1} - {2}", purchase.State, purchase.TransactionDateUtc, purchase.ProductId));
                }

                EventService.Track(EventService.EventType.Subscribe, props);
            }
            catch
            {

            }

            return totalTime;
        }

        /// <summary>
        /// Looked up from DependencyService on each read.
        /// </summary>
        public static ISubscriptionService Service
        {
            get
            {
                return Xamarin.Forms.DependencyService.Get<ISubscriptionService>();
            }
        }

        public static async Task HandleInAppPurchase(TimeSpan timeLeft)
        {
            // For example, 30 days left sets the expiry 30 days from now, and zero time sets it to
            // now.
            var expires = DateTime.UtcNow.Add(timeLeft);

            AppSettings.Instance.SubscriptionExpires = expires;
            await AppSettings.Save(AppSettings.Instance);

            try
            {
                // The server gets whole days rounded up, so 29.2 days is sent as 30. A failure
                // here is logged and does not stop the broadcast.
                await DataClient.Instance.UpdateSubscription((int) Math.Ceiling(timeLeft.TotalDays)).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                EventService.Log(ex);
            }

            // After ConfigureAwait(false) this may run off the UI thread. The broadcast marks the
            // state dirty so IsSubscribed rereads settings.
            MessagingService.Send(MessageType.SubscriptionChanged, Service);
        }

        public static async Task HandleInAppPurchase(InAppBillingPurchase purchase)
        {
            // The purchase is judged alone, so its time left replaces the stored expiry instead of
            // adding to it.
            var purchases = new InAppBillingPurchase[] { purchase };
            var info = new PurchaseInfo
            {
                Id = purchase.Id,
                ProductId = purchase.ProductId,
                TransactionDateUtc = purchase.TransactionDateUtc,
                Token = purchase.PurchaseToken
            };
            try
            {
                // A failed server log is only logged locally; the expiry is still updated.
                await DataClient.Instance.LogPurchase(new PurchaseInfo[] { info });
            }
            catch (Exception ex)
            {
                EventService.Log(ex);
            }

            await HandleInAppPurchase(await GetSubscriptionTimeLeft(purchases));
        }
    }
}
