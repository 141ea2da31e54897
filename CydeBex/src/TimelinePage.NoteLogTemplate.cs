/*
 * Builds the list cell for a note entry in the timeline. The cell is a card that stacks a row of
 * two timestamp labels, a separator, a grid pairing a round note icon with the note text, and a
 * weather separator and weather line shown according to the entry's Weather value. Every value
 * comes from bindings against the entry set as the cell's binding context, so the template holds
 * no entry data itself. A Delete context action takes its command from the timelinePage object's
 * binding context and passes the entry as its parameter.
 */
using Xamarin.Forms;

namespace CydeBex
{
    public partial class TimelinePage
    {
        /// <summary>
        /// Builds the per-entry card template for note logs; the factory runs once per cell the
        /// list creates, so every view here is fresh for each cell.
        /// </summary>
        private DataTemplate LoadNoteLogTemplate()
        {
            return
                new DataTemplate(() =>
                    {
                        // Margins of 10 left and right and 5 top and bottom put 10 units between
                        // neighbouring cards, since each card adds 5 on its side.
                        var card =
                            new StackLayout
                            {
                                StyleId = "card",
                                Margin = new Thickness(
                                    left: 10, 
                                    top: 5, 
                                    right: 10, 
                                    bottom: 5),
                                Padding = new Thickness(15,12,15,12)
                            };
                        // Applied as a dynamic resource, so the card takes a new look if the
                        // stackLayoutCard entry in the resources is replaced while the app runs.
                        card.SetDynamicResource(VisualElement.StyleProperty, "stackLayoutCard");

                        var stackLayout =
                            new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                StyleId = "stackLayoutTime"
                            };

                        // StartAndExpand lets this label take the spare width of the horizontal
                        // row, which pushes the End-aligned label to the far edge.
                        var labelLeft =
                            new Label
                            {
                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                AutomationId = "testLogTimeAgo",
                            };
                        // Both labels bind the same LogTimestamp property through different
                        // converters, so one entry shows its time in two forms side by side.
                        labelLeft.SetBinding(
                            Label.TextProperty,
                            new Binding(path: "LogTimestamp", converter: Converters.TimestampToHumanConverter));
                        labelLeft.SetDynamicResource(VisualElement.StyleProperty, "labelTimelineTimestamp");

                        stackLayout.Children.Add(labelLeft);

                        var labelRight =
                            new Label
                            {
                                HorizontalOptions = LayoutOptions.End,
                                AutomationId = "testLogTimestamp",
                            };
                        labelRight.SetBinding(
                            Label.TextProperty,
                            new Binding(path: "LogTimestamp", converter: Converters.TimestampToActualConverter));
                        labelRight.SetDynamicResource(VisualElement.StyleProperty, "labelTimelineTimestamp");

                        stackLayout.Children.Add(labelRight);
                
                        card.Children.Add(stackLayout);

                        // Child order in the card sets the visual order: time row, separator, note
                        // grid, weather separator, weather line.
                        var separator = new BoxView();
                        separator.SetDynamicResource(VisualElement.StyleProperty, "separator");
                        card.Children.Add(separator);

                        // Zero row and column spacing puts the note text right beside the icon,
                        // with its own 10-unit left margin as the only gap.
                        var layoutForDoAndNote =
                            new Grid()
                            {
                                RowSpacing = 0,
                                ColumnSpacing = 0,
                                Margin = new Thickness(0,6,0,6)
                            };

                        // Auto sizes the first column to the 40-unit icon holder.
                        layoutForDoAndNote.ColumnDefinitions.Add(
                            new ColumnDefinition
                            {
                                Width = (GridLength)new GridLengthTypeConverter()
                                    .ConvertFromInvariantString("Auto")
                            });

                        // Star gives the note text all the remaining width, so long notes wrap
                        // inside this column instead of pushing the icon aside.
                        layoutForDoAndNote.ColumnDefinitions.Add(
                            new ColumnDefinition
                            {
                                Width = (GridLength)new GridLengthTypeConverter()
                                    .ConvertFromInvariantString("*")
                            });

                        layoutForDoAndNote.RowDefinitions.Add(
                            new RowDefinition
                            {
                                Height = (GridLength)new GridLengthTypeConverter()
                                    .ConvertFromInvariantString("Auto")
                            });

                        var iconGrid =
                            new Grid
                            { 
                                VerticalOptions = LayoutOptions.Center,
                                WidthRequest = 40,
                                HeightRequest = 40
                            };
                        Grid.SetRow(iconGrid, 0);
                        Grid.SetColumn(iconGrid, 0);
                        // A corner radius of 20 is half of the requested 40-unit width and height,
                        // so the effect rounds the icon holder into a circle; its border and
                        // background colours are dynamic resources.
                        iconGrid.SetValue(RoundTheCornersEffect.CornerRadiusProperty, 20);
                        iconGrid.SetValue(RoundTheCornersEffect.BorderWidthProperty, 1);
                        iconGrid.SetDynamicResource(RoundTheCornersEffect.BorderColorProperty, "ColorEntryBorder");
                        iconGrid.SetDynamicResource(RoundTheCornersEffect.BackgroundColorProperty, "ColorCardBackground");
                        iconGrid.SetValue(RoundTheCornersEffect.HasShadowProperty, false);

                        var icon = new Image
                        {
                            Source = "timelinenote.png",
                            VerticalOptions = LayoutOptions.Center,
                            HeightRequest = 20,
                            WidthRequest = 20,
                            BackgroundColor = Color.Transparent
                        };
                        // The 20-unit icon is centred vertically in the 40-unit holder, leaving 10
                        // units above and below.
                        Grid.SetRow(icon, 0);
                        Grid.SetColumn(icon, 0);

                        iconGrid.Children.Add(icon);
                        layoutForDoAndNote.Children.Add(iconGrid);

                        var label = new Label();
                        Grid.SetRow(label, 0);
                        Grid.SetColumn(label, 1);
                        // Bound by path alone, so the text follows whichever entry the cell is
                        // given when the list reuses the cell.
                        label.SetBinding(Label.TextProperty, "Notes");
                        label.VerticalOptions = LayoutOptions.Start;
                        label.Margin = new Thickness(left: 10, top: 2, right: 0, bottom: 2);
                        label.SetDynamicResource(VisualElement.StyleProperty, "labelValue");

                        layoutForDoAndNote.Children.Add(label);

                        card.Children.Add(layoutForDoAndNote);

                        var weatherSeparator = new BoxView();
                        weatherSeparator.SetDynamicResource(VisualElement.StyleProperty, "separator");
                        // The separator and the one-liner use the same Weather binding and
                        // converter, so they appear and disappear together. The converter is
                        // looked up in the application resources each time a cell is built, so
                        // that key must exist before the list creates cells.
                        weatherSeparator.SetBinding(
                            VisualElement.IsVisibleProperty,
                            new Binding(
                                path: "Weather", 
                                converter: (IValueConverter)Application.Current.Resources["ObjectToBoolConverter"]));
                        
                        card.Children.Add(weatherSeparator);

                        var weatherOneLiner = new WeatherOneLiner();
                        // The whole Weather object is handed to WeatherOneLiner, which handles its
                        // display.
                        weatherOneLiner.SetBinding(WeatherOneLiner.WeatherProperty, "Weather");
                        weatherOneLiner.SetBinding(
                            VisualElement.IsVisibleProperty,
                            new Binding(
                                path: "Weather", 
                                converter: (IValueConverter)Application.Current.Resources["ObjectToBoolConverter"]));

                        card.Children.Add(weatherOneLiner);

                        var cell = new AutoViewCell
                        {
                            View = card,
                        };

                        // IsDestructive marks the action as destructive, and platforms such as iOS
                        // draw it in red.
                        var deleteMenuItem = new MenuItem
                                             {
                                                 Text = "Delete",
                                                 IsDestructive = true,
                                             };
                        // The command is read through timelinePage's BindingContext, not the
                        // cell's own context, because the cell's context is the entry itself. The
                        // "." binding passes that entry as the parameter, so the command receives
                        // the log to delete.
                        deleteMenuItem.SetBinding(MenuItem.CommandProperty, new Binding(source: timelinePage, path: "BindingContext.DeleteCommand"));
                        deleteMenuItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
                        cell.ContextActions.Add(deleteMenuItem);

                        return cell;
                    });
        }
    }
}
