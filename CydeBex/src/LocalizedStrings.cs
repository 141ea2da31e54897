namespace CydeBex
{
    /// <summary>
    /// The app's user-facing strings; only English exists.
    /// </summary>
    public static class LocalizedStrings
    {
        public static IAppStrings Instance { get; } = new AppStrings.EnglishAppStrings();
    }
}
