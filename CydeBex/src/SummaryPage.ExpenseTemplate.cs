/*
 * Static factory for a Xamarin.Forms list row template that shows a bound name beside a bold,
 * currency-formatted total.
 */
using Xamarin.Forms;

namespace CydeBex
{
    public partial class SummaryPage : ContentPage
    {
        /// <summary>
        /// Builds the row template for the expense list, one row per cost type: item name on the left,
        /// currency total on the right.
        /// </summary>
        private static DataTemplate CreateExpenseTemplate()
        {
            // The lambda runs for each row the list creates, so every row gets its own layout and
            // labels, bound to that row's item.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout { Orientation = StackOrientation.Horizontal };

                var nameLabel = new Label();
                nameLabel.SetBinding(Label.TextProperty, "Name");
                nameLabel.SetDynamicResource(VisualElement.StyleProperty, "labelValue");
                // FillAndExpand lets the name take the spare width, which pushes the total to the
                // right edge.
                nameLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                layout.Children.Add(nameLabel);

                var totalLabel = new Label();
                // The C format uses the current culture, so 12.5 shows as $12.50 under en-US.
                totalLabel.SetBinding(Label.TextProperty, "Total", stringFormat: "{0:C}");
                totalLabel.SetDynamicResource(VisualElement.StyleProperty, "labelValue");
                // Set directly on the label, the Accent color overrides any text color from the
                // labelValue style.
                totalLabel.SetDynamicResource(Label.TextColorProperty, "Accent");
                totalLabel.FontAttributes = FontAttributes.Bold;
                totalLabel.HorizontalOptions = LayoutOptions.End;
                totalLabel.HorizontalTextAlignment = TextAlignment.End;
                layout.Children.Add(totalLabel);

                return layout;
            });
        }
    }
}
