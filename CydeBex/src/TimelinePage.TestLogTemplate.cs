/*
 * Builds in code the list cell for one test log entry on the timeline page. The cell is a card
 * with a Delete context action, a header with two timestamps, a flowing set of chemistry result
 * boxes and an optional weather line. Bindings that name no source read from the cell's binding
 * context, which is the log entry. Bindings with `source: this` read `BindingContext...` paths
 * from the page itself. Converters are looked up by key through `FindConverter`, which checks page
 * resources and then application resources.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class TimelinePage : ContentPage, IDisposable
    {
        /// <summary>
        /// Each call returns a fresh cell with its own views and bindings, so no view is shared
        /// between rows.
        /// </summary>
        internal object LoadTestLogTemplate ()
        {
            var cell = new AutoViewCell ();

            var deleteItem = new MenuItem {
                Text = "Delete",
                IsDestructive = true
            };
            // The command comes from the page's binding context, not the entry, while the
            // parameter binding "." passes the entry itself, so the handler learns which log to
            // delete.
            deleteItem.SetBinding (MenuItem.CommandProperty, new Binding ("BindingContext.DeleteCommand", source: this));
            deleteItem.SetBinding (MenuItem.CommandParameterProperty, new Binding ("."));
            cell.ContextActions.Add (deleteItem);

            var card = new StackLayout {
                Margin = new Thickness (10, 5, 10, 5),
                Padding = new Thickness (15, 12, 15, 12)
            };
            // A dynamic resource means the card's style follows later changes to
            // "stackLayoutCard"; if the key is absent, no style is applied.
            card.SetDynamicResource (VisualElement.StyleProperty, "stackLayoutCard");

            var header = new StackLayout {
                Orientation = StackOrientation.Horizontal
            };

            var timeAgoLabel = new Label {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                AutomationId = "testLogTimeAgo"
            };
            // Both header labels bind the same `LogTimestamp` and differ only in converter; if a
            // converter key is missing, `FindConverter` gives null and the binding passes the raw
            // value through.
            timeAgoLabel.SetBinding (Label.TextProperty, new Binding ("LogTimestamp", converter: FindConverter ("TimestampToHumanConverter")));
            timeAgoLabel.SetDynamicResource (VisualElement.StyleProperty, "labelTimelineTimestamp");
            header.Children.Add (timeAgoLabel);

            var timestampLabel = new Label {
                HorizontalOptions = LayoutOptions.End,
                AutomationId = "testLogTimestamp"
            };
            timestampLabel.SetBinding (Label.TextProperty, new Binding ("LogTimestamp", converter: FindConverter ("TimestampToActualConverter")));
            timestampLabel.SetDynamicResource (VisualElement.StyleProperty, "labelTimelineTimestamp");
            header.Children.Add (timestampLabel);

            card.Children.Add (header);

            var headerSeparator = new BoxView ();
            headerSeparator.SetDynamicResource (VisualElement.StyleProperty, "separator");
            card.Children.Add (headerSeparator);

            var results = new FlowingLayout {
                Margin = new Thickness (0, 0, 0, 2)
            };
            results.SetBinding (FlowingLayout.TitleProperty, new Binding ("Id"));

            // These six boxes pass no flag, so their visibility depends only on whether the entry
            // holds a reading.
            results.Children.Add (CreateResultBox ("FC", "FreeChlorine", "0.0", "FreeChlorineAccentColor"));
            results.Children.Add (CreateResultBox ("CC", "CombinedChlorine", "0.0", "CombinedChlorineAccentColor"));
            results.Children.Add (CreateResultBox ("pH", "Ph", "0.0", "PhAccentColor"));
            results.Children.Add (CreateResultBox ("TA", "TotalAlkalinity", "0", "TotalAlkalinityAccentColor"));
            results.Children.Add (CreateResultBox ("CH", "CalciumHardness", "0", "CalciumHardnessAccentColor"));
            results.Children.Add (CreateResultBox ("CYA", "Cya", "0", "CyaAccentColor"));
            // The view model flags are read once, when the cell is built, and are not bound, so
            // changing them later does not affect cells already created.
            results.Children.Add (CreateResultBox ("SALT", "Salt", "0", "SaltAccentColor", viewModel.ShowSalt));
            results.Children.Add (CreateResultBox ("BOR", "Borates", "0", "BoratesAccentColor", viewModel.ShowBorates));
            results.Children.Add (CreateResultBox ("TEMP", "WaterTemp", "0", "WaterTempAccentColor", viewModel.ShowWaterTemp));

            var csiGrid = new Grid ();
            // The Grid adds a second, pool-level condition: the CSI box shows only when the pool
            // tracks CSI and the box's own reading-based binding also allows it.
            csiGrid.SetBinding (VisualElement.IsVisibleProperty, new Binding ("BindingContext.Pool.TrackCSI", source: this));
            csiGrid.Children.Add (CreateResultBox ("CSI", "CSI", "0.00", "CsiAccentColor", viewModel.ShowCSI));
            results.Children.Add (csiGrid);

            card.Children.Add (results);

            var weatherSeparator = new BoxView ();
            weatherSeparator.SetDynamicResource (VisualElement.StyleProperty, "separator");
            // The separator and the weather line share the same visibility binding, so they appear
            // or disappear together.
            weatherSeparator.SetBinding (VisualElement.IsVisibleProperty, new Binding ("Weather", converter: FindConverter ("ObjectToBoolConverter")));
            card.Children.Add (weatherSeparator);

            var weather = new WeatherOneLiner ();
            weather.SetBinding (WeatherOneLiner.WeatherProperty, new Binding ("Weather"));
            weather.SetBinding (VisualElement.IsVisibleProperty, new Binding ("Weather", converter: FindConverter ("ObjectToBoolConverter")));
            card.Children.Add (weather);

            cell.View = card;
            return cell;
        }

        /// <summary>
        /// Title and format are fixed values, the value is bound to `path` on the entry, and the
        /// accent colour follows the resource `colorKey`.
        /// </summary>
        TestResultBoxView CreateResultBox (string title, string path, string valueFormat, string colorKey, bool? show = null)
        {
            var box = new TestResultBoxView {
                HeightRequest = 64,
                Margin = new Thickness (0, 4, 0, 4)
            };
            box.SetValue (TestResultBoxView.TitleProperty, title);
            box.SetBinding (TestResultBoxView.ValueProperty, new Binding (path));
            box.SetValue (TestResultBoxView.ValueFormatProperty, valueFormat);

            // For optional rows the converter parameter is the page's flag as the cell is built
            // (false hides the box whatever the reading); without a flag the parameter is null
            // and only the reading's own value decides.
            box.SetBinding (VisualElement.IsVisibleProperty,
                            new Binding (path,
                                         converter: FindConverter ("NullableDoubleToBoolConverter"),
                                         converterParameter: show));
            // Being a dynamic resource, the chemical colour updates if the resource entry behind
            // `colorKey` is replaced.
            box.SetDynamicResource (TestResultBoxView.ChemicalColorProperty, colorKey);
            return box;
        }

        /// <summary>
        /// Page resources win over application ones for the same key; a missing key or a resource
        /// that isn't an `IValueConverter` yields null.
        /// </summary>
        IValueConverter FindConverter (string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue (key, out value))
                return value as IValueConverter;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue (key, out value))
                return value as IValueConverter;
            return null;
        }
    }
}
