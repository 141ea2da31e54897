using System;
using Xamarin.Forms;

namespace CydeBex
{
    public static class ColorAnimationExtensions
    {
        /// <summary>
        /// Animates from one colour to another over length milliseconds, handing each step to the
        /// callback.
        /// </summary>
        public static void ColorTo(this VisualElement self, Color fromColor, Color toColor, Action<Color> callback, uint length = 250)
        {
            Func<double, Color> transform = t => Color.FromRgba(
                fromColor.R + t * (toColor.R - fromColor.R),
                fromColor.G + t * (toColor.G - fromColor.G),
                fromColor.B + t * (toColor.B - fromColor.B),
                fromColor.A + t * (toColor.A - fromColor.A));
            self.Animate(nameof(ColorTo), transform, callback, 16, length);
        }
    }
}
