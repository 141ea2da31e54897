/*
 * Holds one completed purchase as settable properties, with its state typed by the
 * Plugin.InAppBilling library and a flag recording whether it was acknowledged.
 */
using System;

namespace CydeBex
{
    /// <summary>
    /// Plain record of one completed purchase.
    /// </summary>
    public class InAppBillingPurchase
    {
        /// <summary>
        /// Sets nothing, so strings start null, the date starts at DateTime.MinValue and
        /// IsAcknowledged starts false until a caller assigns them.
        /// </summary>
        public InAppBillingPurchase() { }

        public string Id { set; get; }

        public DateTime TransactionDateUtc { set; get; }

        public string ProductId { set; get; }

        public Plugin.InAppBilling.PurchaseState State { set; get; }

        public string PurchaseToken { set; get; }

        public bool IsAcknowledged { set; get; }
    }
}
