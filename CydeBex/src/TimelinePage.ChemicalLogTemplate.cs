/*
 * Builds the list-cell template that shows one chemical log entry on the timeline, and finds the
 * value converters its bindings need. Each cell binds to a single log item. A Delete context
 * action hands that item to the page's DeleteCommand. The header shows the log timestamp twice, as
 * a relative time and as an absolute time. Below it, a round icon sits beside a formatted summary
 * of the item, and a weather line appears only when the item has weather. Converters are looked up
 * by key, first in the page's resources and then in the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

using PoolMath;

namespace CydeBex
{
    public partial class TimelinePage : ContentPage
    {
        /// <summary>
        /// The factory lambda runs once for each cell the list creates, so every cell gets its own
        /// view tree. Its bindings resolve against that cell's BindingContext, which is the log
        /// item.
        /// </summary>
        DataTemplate LoadChemicalLogTemplate() =>
            new DataTemplate(() =>
            {
                var cell = new ViewCell();

                var deleteItem = new MenuItem
                {
                    Text = "Delete",
                    IsDestructive = true,
                };
                // The source is the page instance, not the log item, so the path reaches the
                // page's BindingContext and the DeleteCommand on it.
                deleteItem.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.DeleteCommand", source: timelinePage));
                // The "." path passes the whole bound log item as the command parameter, so the
                // command receives the entry that was long-pressed or swiped.
                deleteItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
                cell.ContextActions.Add(deleteItem);

                var card = new StackLayout
                {
                    Margin = new Thickness(10, 5, 10, 5),
                    Padding = new Thickness(15, 12, 15, 12),
                };
                // A dynamic resource keeps the style tied to its key, so replacing the resource
                // later restyles cards that already exist.
                card.SetDynamicResource(VisualElement.StyleProperty, "stackLayoutCard");

                var timeAgoLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    AutomationId = "testLogTimeAgo",
                };
                // The same LogTimestamp feeds two labels through different converters. This label
                // expands to take the free space, which pushes the absolute-time label to the far
                // end of the row.
                timeAgoLabel.SetBinding(Label.TextProperty, new Binding("LogTimestamp", converter: LookupConverter("TimestampToHumanConverter")));
                timeAgoLabel.SetDynamicResource(VisualElement.StyleProperty, "labelTimelineTimestamp");

                var timestampLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.End,
                    AutomationId = "testLogTimestamp",
                };
                timestampLabel.SetBinding(Label.TextProperty, new Binding("LogTimestamp", converter: LookupConverter("TimestampToActualConverter")));
                timestampLabel.SetDynamicResource(VisualElement.StyleProperty, "labelTimelineTimestamp");

                card.Children.Add(new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        timeAgoLabel,
                        timestampLabel,
                    }
                });

                var headerSeparator = new BoxView();
                headerSeparator.SetDynamicResource(VisualElement.StyleProperty, "separator");
                card.Children.Add(headerSeparator);

                // There are two columns and one auto-height row. The first column is sized to the
                // icon, and the star column gives all remaining width to the text.
                var contentGrid = new Grid
                {
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    Margin = new Thickness(0, 6, 0, 6),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition
                        {
                            Width = GridLength.Auto
                        },

                        new ColumnDefinition
                        {
                            Width = GridLength.Star
                        }
                    },

                    RowDefinitions =
                    {
                        new RowDefinition
                        {
                            Height = GridLength.Auto
                        }
                    },
                };

                var iconGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 40,
                    HeightRequest = 40,
                };
                Grid.SetRow(iconGrid, 0);
                Grid.SetColumn(iconGrid, 0);
                // A corner radius of 20 is half of the 40 by 40 size, so the icon background draws
                // as a circle with a border 1 unit wide.
                iconGrid.SetValue(RoundTheCornersEffect.CornerRadiusProperty, 20);
                iconGrid.SetValue(RoundTheCornersEffect.BorderWidthProperty, 1);
                iconGrid.SetDynamicResource(RoundTheCornersEffect.BackgroundColorProperty, "ColorCardBackground");
                iconGrid.SetDynamicResource(RoundTheCornersEffect.BorderColorProperty, "ColorEntryBorder");
                iconGrid.SetValue(RoundTheCornersEffect.HasShadowProperty, false);

                var icon = new Image
                {
                    Source = "timelineplus.png",
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 20,
                    WidthRequest = 20
                };
                Grid.SetRow(icon, 0);
                Grid.SetColumn(icon, 0);
                iconGrid.Children.Add(icon);
                contentGrid.Children.Add(iconGrid);

                var valueLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(10, 2, 0, 2),
                };
                Grid.SetRow(valueLabel, 0);
                Grid.SetColumn(valueLabel, 1);
                // The binding takes the whole item rather than one property, so the converter
                // builds the formatted text from every field it needs.
                valueLabel.SetBinding(Label.FormattedTextProperty, new Binding(".", converter: Converters.ChemicalLogToFormattedTextConverter));
                valueLabel.SetDynamicResource(VisualElement.StyleProperty, "labelValue");
                contentGrid.Children.Add(valueLabel);

                card.Children.Add(contentGrid);

                var weatherSeparator = new BoxView();
                weatherSeparator.SetDynamicResource(VisualElement.StyleProperty, "separator");
                // The separator and the weather line use the same Weather binding and converter,
                // so they show and hide together.
                weatherSeparator.SetBinding(VisualElement.IsVisibleProperty, new Binding("Weather", converter: LookupConverter("ObjectToBoolConverter")));
                card.Children.Add(weatherSeparator);

                var weather = new WeatherOneLiner();
                weather.SetBinding(WeatherOneLiner.WeatherProperty, new Binding("Weather"));
                weather.SetBinding(VisualElement.IsVisibleProperty, new Binding("Weather", converter: LookupConverter("ObjectToBoolConverter")));
                card.Children.Add(weather);

                cell.View = card;

                return cell;
            });

        /// <summary>
        /// The page's own resources take precedence over application resources with the same key.
        /// The cast throws if the stored value is not an IValueConverter, and the application
        /// indexer throws if the key is not found there.
        /// </summary>
        IValueConverter LookupConverter(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (IValueConverter)value;

            return (IValueConverter)Application.Current.Resources[key];
        }
    }
}
