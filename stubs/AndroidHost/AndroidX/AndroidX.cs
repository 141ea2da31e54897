// Stand-in for the AndroidX members CydeBexDroid uses: AppCompatActivity (the base of
// SplashActivity and of Forms' activity), ViewCompat's padding and background helpers, and
// ContextCompat, whose namespace 003 imports.
using Android.App;
using Android.Graphics.Drawables;
using Android.Views;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity
    {
    }
}

namespace AndroidX.Core.View
{
    public static class ViewCompat
    {
        public static int GetPaddingStart(Android.Views.View view)
        {
            return view.PaddingStart;
        }

        public static int GetPaddingEnd(Android.Views.View view)
        {
            return view.PaddingEnd;
        }

        public static void SetBackground(Android.Views.View view, Drawable background)
        {
            view.SetBackground(background);
        }

        public static void SetPaddingRelative(Android.Views.View view, int start, int top, int end, int bottom)
        {
            view.SetPaddingRelative(start, top, end, bottom);
        }
    }
}

namespace AndroidX.Core.Content
{
    /// <summary>
    /// 003 imports this namespace and calls nothing in it.
    /// </summary>
    public static class ContextCompat
    {
    }
}
