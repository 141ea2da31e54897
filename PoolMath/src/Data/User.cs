using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace PoolMath.Data
{

    /// <summary>
    /// Lists start empty, so a missing key leaves an empty list. An explicit JSON null replaces it
    /// with null. HasAutomation likewise stays false when absent but becomes null on an explicit
    /// null. SubscriptionExpiryDate has no converter attribute, so it uses the serializer's own
    /// date handling rather than epoch seconds.
    /// </summary>
    public class User : BaseDocument
    {
        /// <summary>
        /// Value written to "type" on every user. UserDevice uses "device" in the same field.
        /// </summary>
        public const string TYPE_NAME = "user";

        /// <summary>
        /// The document type
        /// </summary>
        [JsonProperty("type")]
        public override string Type => TYPE_NAME;

        /// <summary>
        /// The name of the user
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// The email of the authorized user
        /// </summary>
        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// The auth provider (google, apple, microsoft, facebook, or twitter)
        /// </summary>
        [JsonProperty("authProvider")]
        public string AuthProvider { get; set; }

        /// <summary>
        /// The auth provider ID
        /// </summary>
        [JsonProperty("authProviderId")]
        public string AuthProviderId { get; set; }

        /// <summary>
        /// This is the subscription expiry date, in UTC time.
        /// </summary>
        [JsonProperty("subscriptionExpiryDate")]
        public DateTime? SubscriptionExpiryDate { get; set; }

        /// <summary>
        /// The showing/default pool
        /// </summary>
        [JsonProperty("defPoolId")]
        public string DefaultPoolId { get; set; }

        /// <summary>
        /// Holds a temporary token for redirects
        /// </summary>
        [JsonProperty("tempToken")]
        public string TempToken { get; set; }

        /// <summary>
        /// The user's device (we store the push token here)
        /// </summary>
        [JsonProperty("devices")]
        public List<UserDevice> Devices { get; set; } = new List<UserDevice>();

        /// <summary>
        /// The users authorizations
        /// </summary>
        [JsonProperty("authorizations")]
        public List<UserAuth> Authorizations { get; set; } = new List<UserAuth>();

        /// <summary>
        /// True or false, whether or not the user has a pump (as the
        /// automation service exists)
        /// </summary>
        [JsonProperty("hasAutomation")]
        public bool? HasAutomation { get; set; } = false;

        /// <summary>
        /// User in-app purchases
        /// </summary>
        [JsonProperty("purchases")]
        public List<PurchaseInfo> Purchases { get; set; } = new List<PurchaseInfo>();
    }

    /// <summary>
    /// Not a BaseDocument, so "id" here holds the transaction ID. Token has the same meaning as in
    /// SubscriptionRequestBody, including Apple receipt data. TransactionDateUtc is null when
    /// unknown.
    /// </summary>
    public class PurchaseInfo
    {
        /// <summary>
        /// The subscription token returned to the app after purchase. For Apple,
        /// this is the ReceiptData
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }
        /// <summary>
        /// The latest transaction date
        /// </summary>
        [JsonProperty("transactionDateUtc")]
        public DateTime? TransactionDateUtc { get; set; }
        /// <summary>
        /// The transaction ID
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }
        /// <summary>
        /// The product ID
        /// </summary>
        [JsonProperty("productId")]
        public string ProductId { get; set; }
    }

    /// <summary>
    /// The exchange class used to return the JWT token fom the auth
    /// provider
    /// </summary>
    public class UserTokenExchange
    {
        /// <summary>
        /// The JWT token we return to the browser
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// The Apple User ID
        /// </summary>
        [JsonProperty("appleUserId")]
        public string AppleUserId { get; set; }
        /// <summary>
        /// The Apple Email
        /// </summary>
        [JsonProperty("email")]
        public string AppleEmail { get; set; }
        /// <summary>
        /// The Apple name
        /// </summary>
        [JsonProperty("name")]
        public string AppleName { get; set; }
        /// <summary>
        /// The Apple validation token
        /// </summary>
        [JsonProperty("appleValidation")]
        public string AppleValidation { get; set; }
    }
}
