/*
 * Platform effect that gives the container view rounded corners, a fill color, a border and an
 * optional shadow, all read from RoundTheCornersEffect's attached properties. On attach it saves
 * the old background, turns on outline clipping and builds two drawables: a PaintDrawable for the
 * fill and a transparent GradientDrawable for the border stroke. The setters change those
 * drawables, and UpdateDrawable stacks them as the container's background. Property changes rerun
 * only the matching setter and then UpdateDrawable, and detach puts the saved background back.
 */
using System.ComponentModel;
using Android.Graphics;
using Android.Graphics.Drawables;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;

[assembly: ResolutionGroupName("CydeBex")]
[assembly: ExportEffect(typeof(CydeBex.RoundTheCornersEffectAndroid), "RoundTheCornersEffect")]
namespace CydeBex
{
    public class RoundTheCornersEffectAndroid : PlatformEffect
    {
        /// <summary>
        /// Background the container had before attach; OnDetached restores it.
        /// </summary>
        Drawable originalBackground;
        GradientDrawable gradientDrawable;
        PaintDrawable paintDrawable;
        /// <summary>
        /// Eight values in pixels, an x and a y radius for each corner. They are kept so that
        /// SetBackground can apply them to each new PaintDrawable.
        /// </summary>
        float[] cornerRadii;

        protected override void OnAttached()
        {
            try {
                originalBackground = Container.Background;
                // Clips drawing to the view's outline, which Android takes from the background, so
                // content stays inside the rounded shape.
                Container.ClipToOutline = true;
                // The drawables are only built when no gradient exists. OnDetached nulls the
                // gradient, so a later attach builds both drawables again.
                if (gradientDrawable == null) {
                    gradientDrawable = new GradientDrawable();
                    gradientDrawable.SetColor(Android.Graphics.Color.Transparent);
                    gradientDrawable.SetOrientation(GradientDrawable.Orientation.LeftRight);
                    gradientDrawable.SetShape(ShapeType.Rectangle);

                    Color backgroundColor = RoundTheCornersEffect.GetBackgroundColor(Element);
                    paintDrawable = new PaintDrawable(backgroundColor.ToAndroid());
                }
                // SetCornerRadius has to run before SetBackground, so the PaintDrawable that
                // SetBackground rebuilds gets the radii. UpdateDrawable runs last and installs the
                // result.
                SetCornerRadius();
                SetBackground();
                SetBorder();
                SetShadow();
                UpdateDrawable();
            } catch { }
        }

        protected override void OnDetached()
        {
            try {
                Container.SetBackground(originalBackground);
            } catch { }

            // The gradient is disposed and nulled, so the next OnAttached creates a fresh one.
            gradientDrawable?.Dispose();
            gradientDrawable = null;
        }

        protected override void OnElementPropertyChanged(PropertyChangedEventArgs args)
        {
            // Each property change reruns only the setter it affects. UpdateDrawable then installs
            // a new layer stack, because SetBackground may have replaced paintDrawable.
            if (args.PropertyName == RoundTheCornersEffect.CornerRadiusProperty.PropertyName) {
                SetCornerRadius();
                UpdateDrawable();
            } else if (args.PropertyName == RoundTheCornersEffect.BorderColorProperty.PropertyName ||
                       args.PropertyName == RoundTheCornersEffect.BorderWidthProperty.PropertyName) {
                SetBorder();
                UpdateDrawable();
            } else if (args.PropertyName == RoundTheCornersEffect.BackgroundColorProperty.PropertyName) {
                SetBackground();
                UpdateDrawable();
            } else if (args.PropertyName == RoundTheCornersEffect.HasShadowProperty.PropertyName) {
                SetShadow();
                UpdateDrawable();
            }
        }

        void UpdateDrawable()
        {
            // The fill is the bottom layer and the border stroke sits above it. A new
            // LayerDrawable is built each time, so it holds the current paintDrawable.
            Container.SetBackground(new LayerDrawable(new Drawable[] { paintDrawable, gradientDrawable }));
        }

        void SetShadow()
        {
            bool hasShadow = RoundTheCornersEffect.GetHasShadow(Element);
            // Elevation is in pixels: 4 with a shadow, 0 without.
            Container.Elevation = hasShadow ? 4 : 0;
        }

        void SetBackground()
        {
            Color backgroundColor = RoundTheCornersEffect.GetBackgroundColor(Element);
            paintDrawable = new PaintDrawable(backgroundColor.ToAndroid());
            if (cornerRadii != null && cornerRadii.Length > 0) {
                paintDrawable.SetCornerRadii(cornerRadii);
            }
        }

        void SetBorder()
        {
            // The width is scaled from density-independent units to pixels and then truncated. A
            // width of 1 at density 3 gives a 3 px stroke, and 0.5 at density 3 gives 1.5, which
            // becomes 1 px.
            float borderWidth = RoundTheCornersEffect.GetBorderWidth(Element) * GetDensity();
            Color borderColor = RoundTheCornersEffect.GetBorderColor(Element);

            gradientDrawable.SetStroke((int)borderWidth, borderColor.ToAndroid());
        }

        void SetCornerRadius()
        {
            // The radius is scaled by screen density: 8 at density 2.75 gives 22 px for every
            // corner.
            float radius = RoundTheCornersEffect.GetCornerRadius(Element) * GetDensity();

            // set all 4 corners to the same values
            cornerRadii = new float[] {
                radius, radius, radius, radius, radius, radius, radius, radius,
            };
            gradientDrawable.SetCornerRadii(cornerRadii);
            paintDrawable.SetCornerRadii(cornerRadii);
        }

        static float GetDensity()
        {
            // Returns 0 when there is no activity or no display metrics, which makes every scaled
            // radius and border width 0.
            return Xamarin.Essentials.Platform.CurrentActivity?.Resources?.DisplayMetrics?.Density ?? 0;
        }
    }
}
