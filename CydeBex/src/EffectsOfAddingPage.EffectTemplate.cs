/*
 * Supplies the row template for a list on this page: each row is a single vertically centered
 * label.
 */
using PoolMath;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex
{
    public partial class EffectsOfAddingPage : ContentPage
    {
        private static DataTemplate CreateEffectTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label { VerticalOptions = LayoutOptions.Center };
                // Each item needs a FormattedText property, whose styled text the label shows.
                label.SetBinding(Label.FormattedTextProperty, "FormattedText");

                return new ViewCell { View = label };
            });
        }
    }
}
