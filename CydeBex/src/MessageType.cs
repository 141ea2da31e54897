/*
 * Message kinds for pool, log, login and logout, subscription, overview, timestamp display and
 * theme changes.
 */
namespace CydeBex
{
    public enum MessageType
    {
        PoolUpdated,
        PoolDeleted,
        PoolSwitch,
        LogUpdated,
        LogDeleted,
        LoggedIn,
        LoggedOut,
        SubscriptionChanged,
        PoolOverviewChanged,
        TimestampDisplay,
        AppThemeChanged
    }
}
