/*
 * Android renderer for BindablePicker that restyles the native control once it exists. It swaps
 * the background for a transparent one and doubles the start and end padding, keeping top and
 * bottom as they were.
 */
using Android.Content;
using Android.Graphics.Drawables;
using AndroidX.Core.View;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;
using PoolMath;

[assembly: ExportRenderer(typeof(CydeBex.BindablePicker), typeof(CydeBex.Droid.BindablePickerRendererAndroid))]
namespace CydeBex.Droid
{
    public class BindablePickerRendererAndroid : PickerRenderer {
        public BindablePickerRendererAndroid(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            if (Control != null) {
                var paddingBottom = Control.PaddingBottom;
                // Start and end are relative values, so in a right-to-left layout the start
                // padding lands on the right; 12 px of start padding becomes 24 px.
                var paddingStart = ViewCompat.GetPaddingStart(Control) * 2;
                var paddingEnd = ViewCompat.GetPaddingEnd(Control) * 2;
                var paddingTop = Control.PaddingTop;

                // Padding was read before the background swap and is set again after it, so the
                // final padding does not depend on what the new background does to it.
                ViewCompat.SetBackground(Control, new ColorDrawable(Color.Transparent));
                ViewCompat.SetPaddingRelative(Control, paddingStart, paddingTop, paddingEnd, paddingBottom);
            }
        }
    }
}
