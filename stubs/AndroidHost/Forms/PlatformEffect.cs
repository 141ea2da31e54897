// Stand-in for Xamarin.Forms.Platform.Android's PlatformEffect (an effect on an Android view and
// its container) and ColorExtensions.ToAndroid. The headless platform attaches no effects, as
// there are no native views for them.
using global::Android.Views;

namespace Xamarin.Forms.Platform.Android
{
    public abstract class PlatformEffect : PlatformEffect<ViewGroup, global::Android.Views.View>
    {
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self)
        {
            if (self.IsDefault)
            {
                return global::Android.Graphics.Color.Transparent;
            }
            return new global::Android.Graphics.Color((int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255), (int)(self.A * 255));
        }
    }
}
