/*
 * Renderer for every Xamarin.Forms TimePicker. Once the native control exists, it gets a
 * transparent background and doubled start and end padding, with top and bottom unchanged. On the
 * first element hookup, the control is set to select all of its text when it gains focus.
 */
using Android.Content;
using Android.Graphics.Drawables;
using AndroidX.Core.View;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;
using PoolMath;
using Android.Widget;

[assembly: ExportRenderer(typeof(TimePicker), typeof(CydeBex.Droid.TimePickerRendererAndroid))]
namespace CydeBex.Droid {
    public class TimePickerRendererAndroid : TimePickerRenderer {
        public TimePickerRendererAndroid(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
        {
            base.OnElementChanged(e);
            if (Control != null) {
                var paddingBottom = Control.PaddingBottom;
                // Relative padding follows layout direction, so 10 px of start padding becomes 20
                // px on the leading edge.
                var paddingStart = ViewCompat.GetPaddingStart(Control)*2;
                var paddingEnd = ViewCompat.GetPaddingEnd(Control)*2;
                var paddingTop = Control.PaddingTop;

                ViewCompat.SetBackground(Control, new ColorDrawable(Color.Transparent));
                ViewCompat.SetPaddingRelative(Control, paddingStart, paddingTop, paddingEnd, paddingBottom);
            }
            // OldElement is null only on the first hookup, so select-all-on-focus is set once and
            // not repeated when the renderer is given another element.
            if (e.OldElement == null) {
                this.Control.SetSelectAllOnFocus(true);
            }
        }
    }
}
