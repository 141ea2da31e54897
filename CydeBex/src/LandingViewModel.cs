/*
 * Exposes subscription flags for the landing page's login and pro display.
 */
using PoolMath;

namespace CydeBex
{
    public class LandingViewModel : BaseViewModel
    {
        /// <summary>
        /// Login is shown once subscribed or after declining to subscribe.
        /// </summary>
        public bool ShowLogin => SubscriptionHelper.IsSubscribed || AppSettings.Instance.DeclinedSubscribe;

        public bool IsPro => SubscriptionHelper.IsSubscribed;
    }
}
