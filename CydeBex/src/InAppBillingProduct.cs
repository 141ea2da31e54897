namespace CydeBex
{
    /// <summary>
    /// Plain record of one purchasable item as it is shown to the user.
    /// </summary>
    public class InAppBillingProduct
    {
        /// <summary>
        /// Display Name
        /// </summary>
        public string Name { set; get; }

        /// <summary>
        /// Unique ID identifier for pool math.
        /// </summary>
        public string ProductId { set; get; }

        /// <summary>
        /// Price, might be locale aware
        /// </summary>
        public string LocalizedPrice { set; get; }

        public string CurrencyCode { set; get; }
    }
}
