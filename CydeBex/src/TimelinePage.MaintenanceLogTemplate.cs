/*
 * Builds, in code, the card shown for one maintenance-log entry and wraps it in a cell that has a
 * Delete context action. Each call creates a new tree of views, so no view is shared between rows.
 * Every binding except the delete command resolves against the cell's own BindingContext, the log
 * item, while the command is fetched from the page's BindingContext. Top to bottom, the card holds
 * a timestamp row, a separator, a flowing set of icon badges, four labelled reading rows and a
 * weather block. Converters are read from the page's Resources while the cell is built, so those
 * keys must exist by then.
 */
using System;
using Xamarin.Forms;

namespace CydeBex
{
	public partial class TimelinePage : ContentPage, IDisposable
    {
        /// <summary>
        /// Returns object rather than a cell type, which matches the Func&lt;object&gt; factory
        /// shape that a Xamarin.Forms DataTemplate accepts. Nothing is cached between calls, so
        /// each call yields an independent cell and view tree.
        /// </summary>
        private object LoadMaintenanceLogTemplate()
	    {
            // The returned cell. The method sets only two things on it: one context action, and
            // its View at the very end.
            var cell = new AutoViewCell();

            // The action's caption is fixed text. It is not bound to the item or to a resource.
            var menuItem = new MenuItem {Text = "Delete"};

            // IsDestructive marks the action as one that deletes. Platforms may draw it
            // differently from ordinary actions, for example in red on iOS.
            menuItem.IsDestructive = true;
            // The source is the page rather than the cell, because the cell's BindingContext is
            // the log item. The path goes from the page to its BindingContext and reads
            // DeleteCommand there. If that object has no DeleteCommand, the binding resolves to
            // nothing and the action runs no command.
            menuItem.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.DeleteCommand", source: this));
            // Path "." binds the parameter to the cell's whole BindingContext, so the command
            // receives the log item itself rather than one of its properties. This binding has no
            // explicit source, so it follows whatever context the cell inherits.
            menuItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));

            // Adding the action to ContextActions is what exposes Delete as a long-press or swipe
            // menu on the cell.
            cell.ContextActions.Add(menuItem);

            // The outer card. Every other view in this method ends up inside it. Margin spaces
            // cards apart, 10 left and right and 5 top and bottom. Padding keeps the content 15 in
            // from the sides and 12 from the top and bottom edges.
            var stackLayout = new StackLayout {Margin = new Thickness(10, 5, 10, 5), Padding = new Thickness(15, 12, 15, 12)};
            // SetDynamicResource looks the key up in the resource tree at runtime and reapplies
            // the style whenever that resource is replaced. A theme change can therefore restyle
            // existing cards without rebuilding them.
            stackLayout.SetDynamicResource(VisualElement.StyleProperty, "stackLayoutCard");

            {
                // Header row, laid out horizontally so that both timestamp labels share one line.
                var topSL = new StackLayout {Orientation = StackOrientation.Horizontal};
                {
                    // StartAndExpand lets this label take the leftover width of the row, which
                    // pushes the second label to the right edge.
                    var timeAgoLabel = new Label
                    {
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        AutomationId = "testLogTimeAgo"
                    };
                    // Both header labels bind the same LogTimestamp value; only the converter
                    // differs. One source value therefore gives two separate renderings.
                    timeAgoLabel.SetBinding(Label.TextProperty, new Binding("LogTimestamp", converter: Converters.TimestampToHumanConverter));
                    timeAgoLabel.SetDynamicResource(VisualElement.StyleProperty, "labelTimelineTimestamp");
                    topSL.Children.Add(timeAgoLabel);

                    // LayoutOptions.End keeps this label flush right however long the first
                    // label's text is.
                    var timestampLabel = new Label
                    {
                        HorizontalOptions = LayoutOptions.End,
                        AutomationId = "testLogTimestamp"
                    };
                    timestampLabel.SetBinding(Label.TextProperty, new Binding("LogTimestamp", converter: Converters.TimestampToActualConverter));
                    timestampLabel.SetDynamicResource(VisualElement.StyleProperty, "labelTimelineTimestamp");
                    topSL.Children.Add(timestampLabel);
                }

                stackLayout.Children.Add(topSL);

                // The thin line under the header gets its look entirely from the "separator"
                // style.
                var separator = new BoxView();
                separator.SetDynamicResource(VisualElement.StyleProperty, "separator");
                stackLayout.Children.Add(separator);

                // The six badge grids below are added to this layout in a fixed order: vacuumed,
                // backwashed, cleaned filter, brushed, opened, closed. A hidden badge stays in
                // Children, so the order of children never depends on the data. TitleProperty
                // takes the item's Id.
                var flowingLayout = new FlowingLayout {Margin = new Thickness(0, 0, 0, 0)};
                flowingLayout.SetBinding(FlowingLayout.TitleProperty, new Binding("Id"));

                // Vacuumed layout
                {
                    // Every badge is built the same way. It is a two-column grid, with an Auto
                    // column for the round icon and a Star column for the text. A right margin of
                    // 14 spaces it from the next badge.
                    var grid = new Grid {Margin = new Thickness(0, 4, 14, 4)};
                    // The Vacuumed value goes to IsVisible with no converter. The badge shows or
                    // hides directly from that item property.
                    grid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Vacuumed"));
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                    {
                        // The icon holder is a grid with no column definitions, so its single
                        // child fills the only cell.
                        var iconGrid = new Grid();
                        // A corner radius of 20 is half of the 40 by 40 size requested below. With
                        // that ratio the rounded corners meet, and the holder becomes a circle
                        // rather than a rounded square.
                        iconGrid.SetValue(RoundTheCornersEffect.CornerRadiusProperty, 20);
                        iconGrid.SetValue(RoundTheCornersEffect.BorderWidthProperty, 1);
                        // The background and border colors are dynamic resources, so like the
                        // styles they follow resource changes after the cell is built.
                        iconGrid.SetDynamicResource(RoundTheCornersEffect.BackgroundColorProperty, "ColorCardBackground");
                        iconGrid.SetDynamicResource(RoundTheCornersEffect.BorderColorProperty, "ColorEntryBorder");
                        iconGrid.SetValue(RoundTheCornersEffect.HasShadowProperty, false);
                        iconGrid.WidthRequest   = 40;
                        iconGrid.HeightRequest  = 40;
                        Grid.SetColumn(iconGrid, 0);

                        // The icon's 20 by 20 request is half of the 40 by 40 circle. Only its
                        // VerticalOptions is set, to Center.
                        var img = new Image
                        {
                            Source                     = ImageSource.FromFile("timelinevacuum.png"),
                            VerticalOptions            = LayoutOptions.Center,
                            HeightRequest              = 20,
                            WidthRequest               = 20,
                        };
                        Grid.SetColumn(img, 0);
                        iconGrid.Children.Add(img);

                        grid.Children.Add(iconGrid);
                    }

                    {
                        // The badge text is fixed in code and is not bound. Only the visibility of
                        // the enclosing grid depends on the item.
                        var label = new Label
                        {
                            Text                         = "Vacuumed",
                            VerticalOptions              = LayoutOptions.Center,
                            Margin                       = new Thickness(4, 2, 0, 2)
                        };
                        // Column 1 is the Star column, so the text takes whatever width remains
                        // after the 40-wide icon.
                        Grid.SetColumn(label, 1);
                        label.SetDynamicResource(VisualElement.StyleProperty, "labelValue");
                        grid.Children.Add(label);
                    }

                    flowingLayout.Children.Add(grid);
                }

                // Backwashed layout
                {
                    // Same structure as the vacuumed badge. Only the image file, the text and the
                    // bound property, Backwashed, differ.
                    var grid = new Grid { Margin = new Thickness(0, 4, 14, 4)};
                    grid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Backwashed"));
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                    {
                        var iconGrid = new Grid();
                        iconGrid.SetValue(RoundTheCornersEffect.CornerRadiusProperty, 20);
                        iconGrid.SetValue(RoundTheCornersEffect.BorderWidthProperty, 1);
                        iconGrid.SetDynamicResource(RoundTheCornersEffect.BackgroundColorProperty, "ColorCardBackground");
                        iconGrid.SetDynamicResource(RoundTheCornersEffect.BorderColorProperty, "ColorEntryBorder");
                        iconGrid.SetValue(RoundTheCornersEffect.HasShadowProperty, false);
                        iconGrid.WidthRequest                = 40;
                        iconGrid.HeightRequest               = 40;
                        Grid.SetColumn(iconGrid, 0);

                        var img = new Image
                        {
                            Source                     = ImageSource.FromFile("timelinedrop.png"),
                            VerticalOptions            = LayoutOptions.Center,
                            HeightRequest              = 20,
                            WidthRequest               = 20,
                        };
                        Grid.SetColumn(img, 0);
                        iconGrid.Children.Add(img);

                        grid.Children.Add(iconGrid);
                    }

                    {
                        var label = new Label
                        {
                            Text                         = "Backwashed",
                            VerticalOptions              = LayoutOptions.Center,
                            Margin                       = new Thickness(4, 2, 0, 2)
                        };
                        Grid.SetColumn(label, 1);
                        label.SetDynamicResource(VisualElement.StyleProperty, "labelValue");
                        grid.Children.Add(label);
                    }

                    flowingLayout.Children.Add(grid);
                }

                // Cleaned Filter layout
                {
                    // Same structure as the other badges, bound to CleanedFilter. Its right margin
                    // is 10 rather than the 14 used by the others.
                    var grid = new Grid { Margin = new Thickness(0, 4, 10, 4) };
                    grid.SetBinding(VisualElement.IsVisibleProperty, new Binding("CleanedFilter"));
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                    {
                        var iconGrid = new Grid();
                        iconGrid.SetValue(RoundTheCornersEffect.CornerRadiusProperty, 20);
                        iconGrid.SetValue(RoundTheCornersEffect.BorderWidthProperty, 1);
                        iconGrid.SetDynamicResource(RoundTheCornersEffect.BackgroundColorProperty, "ColorCardBackground");
                        iconGrid.SetDynamicResource(RoundTheCornersEffect.BorderColorProperty, "ColorEntryBorder");
                        iconGrid.SetValue(RoundTheCornersEffect.HasShadowProperty, false);
                        iconGrid.WidthRequest = 40;
                        iconGrid.HeightRequest = 40;
                        Grid.SetColumn(iconGrid, 0);

                        var img = new Image
                        {
                            Source = ImageSource.FromFile("timelinefilter.png"),
                            VerticalOptions = LayoutOptions.Center,
                            HeightRequest = 20,
                            WidthRequest = 20,
                        };
                        Grid.SetColumn(img, 0);
                        iconGrid.Children.Add(img);

                        grid.Children.Add(iconGrid);
                    }

                    {
                        var label = new Label
                        {
                            Text = "Cleaned Filter",
                            VerticalOptions = LayoutOptions.Center,
                            Margin = new Thickness(4, 2, 0, 2)
                        };
                        Grid.SetColumn(label, 1);
                        label.SetDynamicResource(VisualElement.StyleProperty, "labelValue");
                        grid.Children.Add(label);
                    }

                    flowingLayout.Children.Add(grid);
                }

                // Brushed layout
                {
                    // Same structure again, with its visibility bound to Brushed.
                    var grid = new Grid { Margin = new Thickness(0, 4, 14, 4) };
                    grid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Brushed"));
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                    {
                        var iconGrid = new Grid();
                        iconGrid.SetValue(RoundTheCornersEffect.CornerRadiusProperty, 20);
                        iconGrid.SetValue(RoundTheCornersEffect.BorderWidthProperty, 1);
                        iconGrid.SetDynamicResource(RoundTheCornersEffect.BackgroundColorProperty, "ColorCardBackground");
                        iconGrid.SetDynamicResource(RoundTheCornersEffect.BorderColorProperty, "ColorEntryBorder");
                        iconGrid.SetValue(RoundTheCornersEffect.HasShadowProperty, false);
                        iconGrid.WidthRequest = 40;
                        iconGrid.HeightRequest = 40;
                        Grid.SetColumn(iconGrid, 0);

                        var img = new Image
                        {
                            Source = ImageSource.FromFile("timelinebroom.png"),
                            VerticalOptions = LayoutOptions.Center,
                            HeightRequest = 20,
                            WidthRequest = 20,
                        };
                        Grid.SetColumn(img, 0);
                        iconGrid.Children.Add(img);

                        grid.Children.Add(iconGrid);
                    }

                    {
                        var label = new Label
                        {
                            Text = "Brushed",
                            VerticalOptions = LayoutOptions.Center,
                            Margin = new Thickness(4, 2, 0, 2)
                        };
                        Grid.SetColumn(label, 1);
                        label.SetDynamicResource(VisualElement.StyleProperty, "labelValue");
                        grid.Children.Add(label);
                    }

                    flowingLayout.Children.Add(grid);
                }

                // opened pool layout
                {
                    // Badge for the Opened property. Its grid, icon and label are built exactly as
                    // in the badges above.
                    var grid = new Grid { Margin = new Thickness(0, 4, 14, 4) };
                    grid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Opened"));
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                    {
                        var iconGrid = new Grid();
                        iconGrid.SetValue(RoundTheCornersEffect.CornerRadiusProperty, 20);
                        iconGrid.SetValue(RoundTheCornersEffect.BorderWidthProperty, 1);
                        iconGrid.SetDynamicResource(RoundTheCornersEffect.BackgroundColorProperty, "ColorCardBackground");
                        iconGrid.SetDynamicResource(RoundTheCornersEffect.BorderColorProperty, "ColorEntryBorder");
                        iconGrid.SetValue(RoundTheCornersEffect.HasShadowProperty, false);
                        iconGrid.WidthRequest = 40;
                        iconGrid.HeightRequest = 40;
                        Grid.SetColumn(iconGrid, 0);

                        var img = new Image
                        {
                            Source = ImageSource.FromFile("timelinepoolopen.png"),
                            VerticalOptions = LayoutOptions.Center,
                            HeightRequest = 20,
                            WidthRequest = 20,
                        };
                        Grid.SetColumn(img, 0);
                        iconGrid.Children.Add(img);

                        grid.Children.Add(iconGrid);
                    }

                    {
                        var label = new Label
                        {
                            Text = "Opened Pool",
                            VerticalOptions = LayoutOptions.Center,
                            Margin = new Thickness(4, 2, 0, 2)
                        };
                        Grid.SetColumn(label, 1);
                        label.SetDynamicResource(VisualElement.StyleProperty, "labelValue");
                        grid.Children.Add(label);
                    }

                    flowingLayout.Children.Add(grid);
                }

                // closed pool layout
                {
                    // Badge for the Closed property, built the same way. This is the last child
                    // added to the flowing layout.
                    var grid = new Grid { Margin = new Thickness(0, 4, 14, 4) };
                    grid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Closed"));
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                    {
                        var iconGrid = new Grid();
                        iconGrid.SetValue(RoundTheCornersEffect.CornerRadiusProperty, 20);
                        iconGrid.SetValue(RoundTheCornersEffect.BorderWidthProperty, 1);
                        iconGrid.SetDynamicResource(RoundTheCornersEffect.BackgroundColorProperty, "ColorCardBackground");
                        iconGrid.SetDynamicResource(RoundTheCornersEffect.BorderColorProperty, "ColorEntryBorder");
                        iconGrid.SetValue(RoundTheCornersEffect.HasShadowProperty, false);
                        iconGrid.WidthRequest = 40;
                        iconGrid.HeightRequest = 40;
                        Grid.SetColumn(iconGrid, 0);

                        var img = new Image
                        {
                            Source = ImageSource.FromFile("timelinepoolclose.png"),
                            VerticalOptions = LayoutOptions.Center,
                            HeightRequest = 20,
                            WidthRequest = 20,
                        };
                        Grid.SetColumn(img, 0);
                        iconGrid.Children.Add(img);

                        grid.Children.Add(iconGrid);
                    }

                    {
                        var label = new Label
                        {
                            Text = "Closed Pool",
                            VerticalOptions = LayoutOptions.Center,
                            Margin = new Thickness(4, 2, 0, 2)
                        };
                        Grid.SetColumn(label, 1);
                        label.SetDynamicResource(VisualElement.StyleProperty, "labelValue");
                        grid.Children.Add(label);
                    }

                    flowingLayout.Children.Add(grid);
                }

                // The flowing layout goes into the card after all six badges are added. It sits
                // below the separator and above the reading rows.
                stackLayout.Children.Add(flowingLayout);

                // Water Temp
                {
                    // Each reading row is a horizontal stack. The caption expands from the start
                    // and the value sits at the end, so across rows the captions share a left edge
                    // and the values share a right edge.
                    var sl = new StackLayout {Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand};
                    // The whole row's IsVisible is the output of the page resource
                    // NullableDoubleToBoolConverter applied to WaterTemp. The indexer lookup runs
                    // once, while the template is built. It throws if the key is absent, and the
                    // cast throws InvalidCastException if the resource is not an IValueConverter.
                    sl.SetBinding(VisualElement.IsVisibleProperty, new Binding("WaterTemp", converter: (IValueConverter) this.Resources["NullableDoubleToBoolConverter"]));
                    {
                        var el = new Label {HorizontalOptions = LayoutOptions.StartAndExpand, Text = "Water Temperature:"};
                        el.SetDynamicResource(VisualElement.StyleProperty, "labelValue");
                        sl.Children.Add(el);
                    }
                    {
                        // The value label is bold and right-aligned so that it stands apart from
                        // its caption.
                        var vl = new Label {HorizontalOptions = LayoutOptions.End, HorizontalTextAlignment = TextAlignment.End, FontAttributes = FontAttributes.Bold};
                        vl.SetDynamicResource(Label.TextColorProperty, "Accent");
                        // The text uses the NullableDoubleToTemperatureConverter resource, while
                        // visibility uses the bool converter. Both converters read the same
                        // WaterTemp value.
                        vl.SetBinding(Label.TextProperty, new Binding("WaterTemp", converter: (IValueConverter) this.Resources["NullableDoubleToTemperatureConverter"]));
                        vl.SetDynamicResource(VisualElement.StyleProperty, "labelValue");
                        sl.Children.Add(vl);
                    }
                    stackLayout.Children.Add(sl);
                }

                // Filter Pressure
                {
                    var sl = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };
                    // Visibility follows the same pattern as the water row, with Pressure passed
                    // through NullableDoubleToBoolConverter.
                    sl.SetBinding(VisualElement.IsVisibleProperty, new Binding("Pressure", converter: (IValueConverter)this.Resources["NullableDoubleToBoolConverter"]));
                    {
                        var el = new Label { HorizontalOptions = LayoutOptions.StartAndExpand, Text = "Filter Pressure:" };
                        el.SetDynamicResource(VisualElement.StyleProperty, "labelValue");
                        sl.Children.Add(el);
                    }
                    {
                        var vl = new Label { HorizontalOptions = LayoutOptions.End, HorizontalTextAlignment = TextAlignment.End, FontAttributes = FontAttributes.Bold };
                        vl.SetDynamicResource(Label.TextColorProperty, "Accent");
                        // The value is bound with no converter, so the label shows Pressure after
                        // the binding's default conversion to a string, with no unit added.
                        vl.SetBinding(Label.TextProperty, new Binding("Pressure"));
                        vl.SetDynamicResource(VisualElement.StyleProperty, "labelValue");
                        sl.Children.Add(vl);
                    }
                    stackLayout.Children.Add(sl);
                }

                // Flow Rate
                {
                    var sl = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };
                    // This row's visibility is likewise driven by FlowRate through
                    // NullableDoubleToBoolConverter.
                    sl.SetBinding(VisualElement.IsVisibleProperty, new Binding("FlowRate", converter: (IValueConverter)this.Resources["NullableDoubleToBoolConverter"]));
                    {
                        var el = new Label { HorizontalOptions = LayoutOptions.StartAndExpand, Text = "Flow Rate:" };
                        el.SetDynamicResource(VisualElement.StyleProperty, "labelValue");
                        sl.Children.Add(el);
                    }
                    {
                        var vl = new Label { HorizontalOptions = LayoutOptions.End, HorizontalTextAlignment = TextAlignment.End, FontAttributes = FontAttributes.Bold };
                        vl.SetDynamicResource(Label.TextColorProperty, "Accent");
                        // As with pressure, FlowRate is shown through the default string
                        // conversion, with no unit added.
                        vl.SetBinding(Label.TextProperty, new Binding("FlowRate"));
                        vl.SetDynamicResource(VisualElement.StyleProperty, "labelValue");
                        sl.Children.Add(vl);
                    }
                    stackLayout.Children.Add(sl);
                }

                // SWG Cell Percent Rate
                {
                    var sl = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };
                    // Visibility goes through the double-based bool converter, while the text
                    // below goes through NullableIntToPercentConverter. Both receive the same
                    // SWGCellPercent value.
                    sl.SetBinding(VisualElement.IsVisibleProperty, new Binding("SWGCellPercent", converter: (IValueConverter)this.Resources["NullableDoubleToBoolConverter"]));
                    {
                        var el = new Label { HorizontalOptions = LayoutOptions.StartAndExpand, Text = "SWG Cell %:" };
                        el.SetDynamicResource(VisualElement.StyleProperty, "labelValue");
                        sl.Children.Add(el);
                    }
                    {
                        var vl = new Label { HorizontalOptions = LayoutOptions.End, HorizontalTextAlignment = TextAlignment.End, FontAttributes = FontAttributes.Bold };
                        vl.SetDynamicResource(Label.TextColorProperty, "Accent");
                        // The percent formatting comes entirely from the converter, because the
                        // caption text does not add the value.
                        vl.SetBinding(Label.TextProperty, new Binding("SWGCellPercent", converter: (IValueConverter)this.Resources["NullableIntToPercentConverter"]));
                        vl.SetDynamicResource(VisualElement.StyleProperty, "labelValue");
                        sl.Children.Add(vl);
                    }
                    stackLayout.Children.Add(sl);
                }

                // This separator sets off the weather block from the reading rows above it.
                var weatherSeparator = new BoxView();
                weatherSeparator.SetDynamicResource(VisualElement.StyleProperty, "separator");
                // This uses the same binding, path and converter as the one-liner's IsVisible, so
                // the separator and the weather block are always shown or hidden together.
                weatherSeparator.SetBinding(VisualElement.IsVisibleProperty, new Binding("Weather", converter: (IValueConverter) this.Resources["ObjectToBoolConverter"]));
                stackLayout.Children.Add(weatherSeparator);

                var oneLiner = new WeatherOneLiner();
                oneLiner.SetBinding(VisualElement.IsVisibleProperty, new Binding("Weather", converter: (IValueConverter) this.Resources["ObjectToBoolConverter"]));
                // WeatherProperty receives the Weather object itself. IsVisible receives only the
                // ObjectToBoolConverter result for that same value.
                oneLiner.SetBinding(WeatherOneLiner.WeatherProperty, new Binding("Weather"));

                // The one-liner is the last child, so the weather block always closes the card.
                stackLayout.Children.Add(oneLiner);
            }

            // The card becomes the cell's View only after the whole tree is built. No
            // BindingContext is set here, so every item binding above stays unresolved until the
            // cell is given one.
            cell.View = stackLayout;
            return cell;
	    }
	}
}
