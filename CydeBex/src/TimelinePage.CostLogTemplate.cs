/*
 * Builds, in code, the list-cell template for one cost log entry on the timeline page. Each cell
 * has a Delete context action, a header with relative and absolute timestamps over a separator,
 * and a row with a round dollar icon beside the formatted cost text. The two timestamp converters
 * are found by resource key through the lookup helper, page dictionary first.
 */
using System;
using Xamarin.Forms;
using PoolMath;
using Humanizer;

namespace CydeBex
{
	public partial class TimelinePage : ContentPage, IDisposable
	{
		/// <summary>
		/// Checks the page's own resources before the application's, so a page-level entry shadows
		/// an app-level one with the same key; returns null when neither has it.
		/// </summary>
		private object LookupStaticResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;

			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;

			return null;
		}

		private DataTemplate CreateCostLogTemplate()
		{
			// The factory runs for each cell the list creates, so every cell gets its own
			// controls, and the list sets each cell's binding context to its item.
			return new DataTemplate(() =>
			{
				var cell = new ViewCell();

				var deleteItem = new MenuItem
				{
					Text = "Delete",
					IsDestructive = true
				};
				// The path is resolved against the page (source: this), not the row item, so the
				// command comes from the page's binding context, while "." passes the row's own
				// log item as the parameter.
				deleteItem.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.DeleteCommand", source: this));
				deleteItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
				cell.ContextActions.Add(deleteItem);

				var card = new StackLayout
				{
					Margin = new Thickness(10, 5, 10, 5),
					Padding = new Thickness(15, 12, 15, 12)
				};
				// A dynamic resource stays linked to its key, so a later change to
				// "stackLayoutCard" restyles cells that already exist.
				card.SetDynamicResource(VisualElement.StyleProperty, "stackLayoutCard");

				var header = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Margin = new Thickness(0, 0, 0, 4)
				};

				var timeAgoLabel = new Label
				{
					HorizontalOptions = LayoutOptions.StartAndExpand,
					AutomationId = "testLogTimeAgo"
				};
				// When the lookup returns null, the cast gives null and the binding runs without a
				// converter.
				timeAgoLabel.SetBinding(Label.TextProperty, new Binding("LogTimestamp", converter: (IValueConverter)LookupStaticResource("TimestampToHumanConverter")));
				timeAgoLabel.SetDynamicResource(VisualElement.StyleProperty, "labelTimelineTimestamp");
				header.Children.Add(timeAgoLabel);

				var timestampLabel = new Label
				{
					HorizontalOptions = LayoutOptions.End,
					AutomationId = "testLogTimestamp"
				};
				timestampLabel.SetBinding(Label.TextProperty, new Binding("LogTimestamp", converter: (IValueConverter)LookupStaticResource("TimestampToActualConverter")));
				timestampLabel.SetDynamicResource(VisualElement.StyleProperty, "labelTimelineTimestamp");
				header.Children.Add(timestampLabel);

				card.Children.Add(header);

				var separator = new BoxView();
				separator.SetDynamicResource(VisualElement.StyleProperty, "separator");
				card.Children.Add(separator);

				var contentGrid = new Grid
				{
					RowSpacing = 0,
					ColumnSpacing = 0,
					Margin = new Thickness(0, 6, 0, 6)
				};
				// The Auto column fits the 40-unit icon circle, and the star column gives all
				// remaining width to the cost text.
				contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
				contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
				contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

				var iconGrid = new Grid
				{
					VerticalOptions = LayoutOptions.Center,
					WidthRequest = 40,
					HeightRequest = 40
				};
				Grid.SetRow(iconGrid, 0);
				Grid.SetColumn(iconGrid, 0);
				// A radius of 20 on the 40 by 40 grid, half its size, makes the icon background a
				// circle.
				iconGrid.SetValue(RoundTheCornersEffect.CornerRadiusProperty, 20);
				iconGrid.SetValue(RoundTheCornersEffect.BorderWidthProperty, 1);
				iconGrid.SetDynamicResource(RoundTheCornersEffect.BackgroundColorProperty, "ColorCardBackground");
				iconGrid.SetDynamicResource(RoundTheCornersEffect.BorderColorProperty, "ColorEntryBorder");
				iconGrid.SetValue(RoundTheCornersEffect.HasShadowProperty, false);

				var icon = new Image
				{
					Source = ImageSource.FromFile("timelinedollar.png"),
					VerticalOptions = LayoutOptions.Center,
					HeightRequest = 20,
					WidthRequest = 20
				};
				Grid.SetRow(icon, 0);
				Grid.SetColumn(icon, 0);
				iconGrid.Children.Add(icon);

				contentGrid.Children.Add(iconGrid);

				var costLabel = new Label
				{
					VerticalOptions = LayoutOptions.Center,
					Margin = new Thickness(10, 2, 0, 2)
				};
				Grid.SetRow(costLabel, 0);
				Grid.SetColumn(costLabel, 1);
				// Binding to "." hands the whole log item to the converter, not a single property.
				costLabel.SetBinding(Label.FormattedTextProperty, new Binding(".", converter: Converters.CostLogToFormattedTextConverter));
				costLabel.SetDynamicResource(VisualElement.StyleProperty, "labelValue");
				contentGrid.Children.Add(costLabel);

				card.Children.Add(contentGrid);

				cell.View = card;
				return cell;
			});
		}
    }
}
