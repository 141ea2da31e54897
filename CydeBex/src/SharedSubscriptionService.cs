/*
 * Wraps the in-app billing plugin to look up, restore and buy the one-year "pro1year"
 * subscription. Each public method that talks to the store connects first and disconnects in a
 * finally block, so every call runs its own connection cycle. RestoreSubscription acknowledges
 * pending purchases, reports them to DataClient, and turns the remaining subscription time into a
 * stored expiry date and a SubscriptionChanged message. Subscribe tries a restore first and starts
 * the store purchase flow only when that restore returns false, passing itself as the purchase
 * verifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using PoolMath.Data;
using Microsoft.AppCenter.Analytics;
using Plugin.InAppBilling;
using CydeBex.Services;
using Xamarin.Forms;

namespace CydeBex
{
    public class SharedSubscriptionService : ISubscriptionService, IInAppBillingVerifyPurchase
    {
        /// <summary>
        /// Returns the first product listed for the subscription id, or null when the connection
        /// fails, nothing is listed, or an exception occurs; an exception also shows an alert to
        /// the user.
        /// </summary>
        public async Task<InAppBillingProduct> GetProductInfo()
        {
            try
            {
                var connected = await CrossInAppBilling.Current.ConnectAsync().ConfigureAwait(false);
                if (!connected) return null;

                var productInfo = await CrossInAppBilling.Current.GetProductInfoAsync(ItemType.Subscription, "pro1year")
                    .ConfigureAwait(false);

                return productInfo.FirstOrDefault();
            }
            catch (Exception ex)
            {
                EventService.LogException(ex);
                EventService.Log("Get Product Info Failed: " + ex);
                await DialogService.DisplayAlert("Ooops!", "Something went wrong, please make sure you're connected to the Internet and try again in a bit!", "OK").ConfigureAwait(false);
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync().ConfigureAwait(false);
            }

            return null;
        }

        /// <summary>
        /// Returns true only when the store's purchases leave time remaining; nonInteractive only
        /// suppresses the error dialog, and logging still happens.
        /// </summary>
        public async Task<bool> RestoreSubscription(bool nonInteractive = false)
        {
            try
            {
                var connected = await CrossInAppBilling.Current.ConnectAsync().ConfigureAwait(false);
                if (!connected) return false;

                var purchases = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.Subscription)
                    .ConfigureAwait(false);

                // Copies the store's purchases into PurchaseInfo records before the loop below,
                // which may acknowledge some of them.
                var purchaseInfoList = purchases?.Select(p => new PurchaseInfo
                {
                    ProductId = p.ProductId,
                    Id = p.Id,
                    Token = p.PurchaseToken,
                    TransactionDateUtc = p.TransactionDateUtc
                }).ToArray();

                foreach (var p in purchases)
                {
                    Console.WriteLine($"Inspecting purchase: {p.Id} -> {p.State} -> {p.IsAcknowledged} -> {p.TransactionDateUtc}");

                    // Only purchased or deferred entries that are not yet acknowledged and carry a
                    // token get acknowledged; the events around the call record the purchase id
                    // and the acknowledge result.
                    if (p.State != PurchaseState.Purchased && p.State != PurchaseState.Deferred) continue;
                    if (p.IsAcknowledged) continue;
                    if (string.IsNullOrEmpty(p.PurchaseToken)) continue;

                    EventService.Track(EventService.EventType.AcknowledgingSubscription, new Dictionary<string, string>() {{"purchaseId", p.Id}});
                    bool ackResult = await CrossInAppBilling.Current.AcknowledgePurchaseAsync(p.PurchaseToken);
                    EventService.Track(EventService.EventType.AcknowledgedSubscription, new Dictionary<string, string>() {{"purchaseId", p.Id}, {"ackResult", ackResult.ToString()}});
                }

                // only log the purchase if the user has a valid purchase/subscription already
                if (purchaseInfoList != null && purchaseInfoList.Length > 0)
                {
                    await DataClient.Instance.LogPurchase(purchaseInfoList);
                }

                var timeLeft = await SubscriptionHelper.GetSubscriptionTimeLeft(purchases);

                // Zero or negative time means no active subscription: nothing is saved and false
                // is returned, although purchases may already have been sent to LogPurchase above.
                if (timeLeft <= TimeSpan.Zero) return false;

                // set the subscription expiration date
                var now = DateTime.UtcNow;
                var expiration = now.Add(timeLeft);

                AppSettings.Instance.SubscriptionExpires = expiration;
                await AppSettings.Save(AppSettings.Instance);


                // The cast truncates: with 30.6 days left the saved expiry is now plus 30.6 days,
                // while UpdateSubscription receives 30.
                await DataClient.Instance.UpdateSubscription((int)timeLeft.TotalDays).ConfigureAwait(false);
                // Sent after the settings are saved and the server is updated, so listeners see
                // the new expiry.
                MessagingService.Send(MessageType.SubscriptionChanged, this);

                return true;
            }
            catch (Exception ex)
            {
                EventService.LogException(ex);
                EventService.Log("Subscribe Failed: " + ex);
                if (!nonInteractive)
                {
                    await DialogService.DisplayGenericNetworkErrorDialog();
                }
                return false;
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Returns true when a restore succeeds or a purchase comes back; a null purchase result
        /// falls through to false.
        /// </summary>
        public async Task<bool> Subscribe()
        {
            try
            {
                // now try the restore and if that worked, don't do an interactive restore
                var restoreResult = await RestoreSubscription().ConfigureAwait(false);
                if (restoreResult)
                {
                    await DialogService.DisplayAlert("Subscription Restored!", "Thanks, your subscription has been successfully restored!", "OK").ConfigureAwait(false);
                    return true;
                }

                // RestoreSubscription's own finally has already disconnected, so a new connection
                // is opened for the purchase flow.
                var connected = await CrossInAppBilling.Current.ConnectAsync().ConfigureAwait(false);
                if (!connected) return false;


                var productInfo = await CrossInAppBilling.Current.GetProductInfoAsync(ItemType.Subscription, "pro1year").ConfigureAwait(false);
                var info = productInfo.FirstOrDefault();

                // initiate purchase flow
                var purchase = await CrossInAppBilling.Current.PurchaseAsync(info.ProductId, ItemType.Subscription, this).ConfigureAwait(false);

                // PurchaseAsync above receives this, so VerifyPurchase below acts as the verifier;
                // a returned purchase is then handed to HandleInAppPurchase.
                if (purchase != null)
                {
                    await SubscriptionHelper.HandleInAppPurchase(purchase).ConfigureAwait(false);
                    return true;
                }
            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                // The logged exception is rebuilt with the purchase error in its message, while
                // the full original exception goes to the text log.
                EventService.LogException(new InAppBillingPurchaseException(purchaseEx.PurchaseError, "Subscribe Failed: " + purchaseEx.PurchaseError));
                EventService.Log("Subscribe Failed: " + purchaseEx);
                await DialogService.DisplayGenericNetworkErrorDialog().ConfigureAwait(false);
                return false;
            }
            catch (Exception ex)
            {
                EventService.LogException(ex);
                EventService.Log("Subscribe Failed: " + ex);
                await DialogService.DisplayGenericNetworkErrorDialog().ConfigureAwait(false);
                return false;
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync().ConfigureAwait(false);
            }

            return false;
        }

        /// <summary>
        /// Implements IInAppBillingVerifyPurchase for the purchase call in Subscribe; it returns
        /// true whatever data it receives.
        /// </summary>
        public Task<bool> VerifyPurchase(string signedData, string signature, string productId = null,
            string transactionId = null)
        {
            // no receipt validation available at this time (too few customers to make it worthwhile without this being exceptionally cost effective)
            return Task.FromResult(true);
        }
    }
}
