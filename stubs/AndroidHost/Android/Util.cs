// Stand-in for Android.Util as CydeBexDroid names it: DisplayMetrics (the screen density,
// 3 pixels per unit like the stand-in screen) and TypedValue (only named by a using alias in
// AccentColorService).
namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density => 3f;
    }

    public class TypedValue : Java.Lang.Object
    {
    }
}
