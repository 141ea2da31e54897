namespace CydeBex
{
    /// <summary>
    /// Code points of the Ionicons icon font (IoniconsFontFamily) used by the app.
    /// </summary>
    public static class FontGlyphs
    {
        public const string Add = "\uf218";
        public const string Alert = "\uf100";
        public const string Cancel = "\uf12a";
        public const string Reminder = "\uf35a";
        public const string RightArrow = "\uf125";
        public const string Save = "\uf122";
    }
}
