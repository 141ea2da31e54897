/*
 * Declares attached properties for corner radius, border width, border colour, background colour
 * and shadow. A platform effect resolved through the name CydeBex.RoundTheCornersEffect reads
 * these values. Each property's change handler attaches a single instance of the effect to the
 * element the first time any value is set, so markup sets values without declaring the effect
 * itself.
 */
using System.Linq;
using Xamarin.Forms;

namespace CydeBex
{
    /// <summary>
    /// Rounds a view's corners and draws its background, border and shadow on the platform.
    /// Setting any of the attached properties adds the effect to the view.
    /// </summary>
    public class RoundTheCornersEffect : RoutingEffect
    {
        /// <summary>
        /// RoutingEffect resolves this group-dot-name id against an effect exported by the platform
        /// project, so the string must match that export.
        /// </summary>
        const string EffectName = "CydeBex.RoundTheCornersEffect";

        public RoundTheCornersEffect() : base(EffectName)
        {
        }

        /// <summary>
        /// The defaults are 0, Color.Default and false. The change handler runs only when a value
        /// differs from the current one, so properties that are never set never add the effect.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.CreateAttached("CornerRadius", typeof(float), typeof(RoundTheCornersEffect), 0f, propertyChanged: OnPropertyChanged);

        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.CreateAttached("BorderWidth", typeof(float), typeof(RoundTheCornersEffect), 0f, propertyChanged: OnPropertyChanged);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.CreateAttached("BorderColor", typeof(Color), typeof(RoundTheCornersEffect), Color.Default, propertyChanged: OnPropertyChanged);

        /// <summary>
        /// This is separate from VisualElement.BackgroundColor, so the element's own background is
        /// left as it is.
        /// </summary>
        public static readonly BindableProperty BackgroundColorProperty =
            BindableProperty.CreateAttached("BackgroundColor", typeof(Color), typeof(RoundTheCornersEffect), Color.Default, propertyChanged: OnPropertyChanged);

        public static readonly BindableProperty HasShadowProperty =
            BindableProperty.CreateAttached("HasShadow", typeof(bool), typeof(RoundTheCornersEffect), false, propertyChanged: OnPropertyChanged);

        public static float GetCornerRadius(BindableObject view) => (float)view.GetValue(CornerRadiusProperty);
        public static void SetCornerRadius(BindableObject view, float value) => view.SetValue(CornerRadiusProperty, value);

        public static float GetBorderWidth(BindableObject view) => (float)view.GetValue(BorderWidthProperty);
        public static void SetBorderWidth(BindableObject view, float value) => view.SetValue(BorderWidthProperty, value);

        public static Color GetBorderColor(BindableObject view) => (Color)view.GetValue(BorderColorProperty);
        public static void SetBorderColor(BindableObject view, Color value) => view.SetValue(BorderColorProperty, value);

        public static Color GetBackgroundColor(BindableObject view) => (Color)view.GetValue(BackgroundColorProperty);
        public static void SetBackgroundColor(BindableObject view, Color value) => view.SetValue(BackgroundColorProperty, value);

        public static bool GetHasShadow(BindableObject view) => (bool)view.GetValue(HasShadowProperty);
        public static void SetHasShadow(BindableObject view, bool value) => view.SetValue(HasShadowProperty, value);

        /// <summary>
        /// The background follows the named colour resource, so it changes with the theme.
        /// </summary>
        public static void SetBackgroundColorResource(Element view, string key)
        {
            // A dynamic resource sets the value when the key resolves and again whenever the
            // resource changes, and each time OnPropertyChanged runs.
            view.SetDynamicResource(BackgroundColorProperty, key);
        }

        static void OnPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Checks both the type and ResolveId, so no second instance is added when the effect
            // is already on the element, however it got there.
            if (bindable is Element view && !view.Effects.Any(e => e is RoundTheCornersEffect || e.ResolveId == EffectName))
            {
                view.Effects.Add(new RoundTheCornersEffect());
            }
        }
    }
}
