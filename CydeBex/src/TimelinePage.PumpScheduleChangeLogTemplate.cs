/*
 * Builds the list cell for a pump schedule change log entry on the timeline. The cell is a card
 * with a relative and an absolute timestamp, the schedule segments and an optional weather line,
 * plus a Delete context action. Everything inside binds to the cell's binding context, the log
 * item, except the delete command, which is read from the page's binding context. Converters for
 * the bindings are looked up by key, in the page's resources first and then in the application's.
 */
using System;
using Xamarin.Forms;
using PoolMath;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;

namespace CydeBex
{
    public partial class TimelinePage : ContentPage, IDisposable
    {

        private AutoViewCell CreatePumpScheduleChangeLogCell()
        {
            var cell = new AutoViewCell();

            var deleteItem = new MenuItem
            {
                Text = "Delete",
                IsDestructive = true
            };
            // The command is bound with source set to the page rather than the cell item, so the
            // page's view model handles deletion; the next line passes the log item itself as the
            // parameter.
            deleteItem.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.DeleteCommand", source: this));
            deleteItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
            cell.ContextActions.Add(deleteItem);

            var card = new StackLayout
            {
                StyleId = "card",
                Margin = new Thickness(10d, 5d, 10d, 5d),
                Padding = new Thickness(15d, 12d, 15d, 12d)
            };
            card.SetDynamicResource(VisualElement.StyleProperty, "stackLayoutCard");

            var stackLayoutTime = new StackLayout
            {
                StyleId = "stackLayoutTime",
                Orientation = StackOrientation.Horizontal
            };

            var timeAgoLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                AutomationId = "testLogTimeAgo"
            };
            // Both timestamp labels read the same LogTimestamp through different converters, and
            // StartAndExpand on this label pushes the absolute time to the row's right end.
            timeAgoLabel.SetBinding(Label.TextProperty, new Binding("LogTimestamp", converter: Converters.TimestampToHumanConverter));
            timeAgoLabel.SetDynamicResource(VisualElement.StyleProperty, "labelTimelineTimestamp");
            stackLayoutTime.Children.Add(timeAgoLabel);

            var timestampLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                AutomationId = "testLogTimestamp"
            };
            timestampLabel.SetBinding(Label.TextProperty, new Binding("LogTimestamp", converter: Converters.TimestampToActualConverter));
            timestampLabel.SetDynamicResource(VisualElement.StyleProperty, "labelTimelineTimestamp");
            stackLayoutTime.Children.Add(timestampLabel);

            card.Children.Add(stackLayoutTime);

            var separator = new BoxView();
            separator.SetDynamicResource(VisualElement.StyleProperty, "separator");
            card.Children.Add(separator);

            var segments = new StackLayout();
            // Binding to "." hands the whole log item to the converter, which produces the segment
            // items, and each segment is rendered with the segment template.
            segments.SetBinding(BindableLayout.ItemsSourceProperty,
                new Binding(".", converter: (IValueConverter)FindStaticResource("PumpScheduleChangeLogToSegmentsConverter")));
            BindableLayout.SetItemTemplate(segments, CreatePumpScheduleSegmentTemplate());
            card.Children.Add(segments);

            var weatherSeparator = new BoxView();
            weatherSeparator.SetDynamicResource(VisualElement.StyleProperty, "separator");
            // The separator and the weather line share this visibility binding, so they show or
            // hide together depending on Weather.
            weatherSeparator.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Weather", converter: (IValueConverter)FindStaticResource("ObjectToBoolConverter")));
            card.Children.Add(weatherSeparator);

            var weather = new WeatherOneLiner();
            weather.SetBinding(WeatherOneLiner.WeatherProperty, new Binding("Weather"));
            weather.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Weather", converter: (IValueConverter)FindStaticResource("ObjectToBoolConverter")));
            card.Children.Add(weather);

            cell.View = card;
            return cell;
        }

        /// <summary>
        /// Page resources win over application resources with the same key, and the result is null
        /// when neither has the key.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            return null;
        }
    }
}
