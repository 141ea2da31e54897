/*
 * Builds the data template for one pump-schedule timeline row: a two-column grid with a rounded,
 * bordered icon cell on the left and a label on the right. The label's formatted text comes from
 * binding the whole item through a converter. That converter is looked up by key in the page's
 * resources first, then in the application's, so a page-level entry wins.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex
{
	public partial class TimelinePage : ContentPage, IDisposable
	{
		private DataTemplate CreatePumpScheduleSegmentTemplate()
		{
			// The factory runs for each realized item, so every row gets its own grid, icon and
			// label.
			return new DataTemplate(() =>
			{
				var grid = new Grid
				{
					RowSpacing = 0d,
					ColumnSpacing = 0d,
					Margin = new Thickness(0d, 6d, 0d, 6d)
				};
				// Auto width sizes this column to the 40-unit icon grid, and the star column gives
				// the label the remaining width.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

				var iconGrid = new Grid
				{
					VerticalOptions = LayoutOptions.Center,
					WidthRequest = 40d,
					HeightRequest = 40d
				};
				Grid.SetRow(iconGrid, 0);
				Grid.SetColumn(iconGrid, 0);
				// A corner radius of 20 is half the 40-unit width and height.
				iconGrid.SetValue(RoundTheCornersEffect.CornerRadiusProperty, 20);
				iconGrid.SetValue(RoundTheCornersEffect.BorderWidthProperty, 1);
				iconGrid.SetDynamicResource(RoundTheCornersEffect.BorderColorProperty, "ColorEntryBorder");
				iconGrid.SetDynamicResource(RoundTheCornersEffect.BackgroundColorProperty, "ColorCardBackground");
				iconGrid.SetValue(RoundTheCornersEffect.HasShadowProperty, false);

				var icon = new Image
				{
					Source = "timelineschedule.png",
					VerticalOptions = LayoutOptions.Center,
					HeightRequest = 20d,
					WidthRequest = 20d,
					BackgroundColor = Color.Transparent
				};
				Grid.SetRow(icon, 0);
				Grid.SetColumn(icon, 0);
				iconGrid.Children.Add(icon);
				grid.Children.Add(iconGrid);

				var label = new Label
				{
					Margin = new Thickness(12d, 0d, 0d, 0d)
				};
				// Path "." binds the item itself, so the converter receives the whole segment
				// object rather than one property.
				label.SetBinding(Label.FormattedTextProperty, new Binding(".", converter: (IValueConverter)FindSegmentStaticResource("PumpScheduleSegmentToStringConverter")));
				Grid.SetRow(label, 0);
				Grid.SetColumn(label, 1);
				grid.Children.Add(label);

				return grid;
			});
		}

		private object FindSegmentStaticResource(string key)
		{
			object value;
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value;
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			// Returns null when neither dictionary holds the key.
			return null;
		}
	}
}
