/*
 * Shows one line of weather: an icon, then the description, temperature, UV and wind joined by
 * bullets. The line is rebuilt each time the Weather property changes. Readings are treated as
 * Celsius and km/h and are converted to °F and mph when the current pool uses Standard units or
 * there is no pool. The icon and text elements it fills come from the XAML loaded by
 * InitializeComponent. The last icon code is cached so that the image source is replaced only when
 * the code changes.
 */
using System;
using PoolMath;
using PoolMath.Data;
using System.Runtime.CompilerServices;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;



namespace CydeBex {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class WeatherOneLiner : ContentView {
		private const string bullet = " • ";
		public static readonly BindableProperty WeatherProperty =
			BindableProperty.Create("Weather", typeof(WeatherSummary), typeof(WeatherOneLiner),
				defaultValue: default(WeatherSummary),
				defaultBindingMode: BindingMode.OneWay);

		public WeatherSummary Weather
		{
			get => (WeatherSummary)GetValue(WeatherProperty);
			set => SetValue(WeatherProperty, value);
		}

		/// <summary>
		/// Starts at -1, so the first icon code that isn't -1 builds a source.
		/// </summary>
		private long lastIcon = -1;
		public WeatherOneLiner () {
			InitializeComponent ();
		}

		protected override void OnPropertyChanged([CallerMemberName] string propertyName = null) {
			base.OnPropertyChanged(propertyName);

			// Setting Weather to null leaves the previous icon and text on screen.
			if (propertyName == nameof(Weather) && Weather != null) {
				var pool = DataClient.Instance.CurrentPool;

				var units = pool?.Units ?? Units.Standard;

				if (Weather.Icon.HasValue) {
					if (lastIcon != Weather.Icon.Value) {
						FontImageSource icon = new FontImageSource {
							Glyph = WeatherGlyphs.Get(Weather.Icon.Value),
						};
						// Font and tint are bound to resource keys, so a theme change recolours
						// the icon without rebuilding it.
						icon.SetDynamicResource(FontImageSource.FontFamilyProperty, "WeatherFontFamily");
						icon.SetDynamicResource(FontImageSource.ColorProperty, "WeatherIconTintColor");

						this.icon.Source = icon;

						lastIcon = Weather.Icon.Value;
					}
				}

				// The description is always followed by a bullet. When wind is missing, the line
				// ends with a trailing bullet.
				string info = Weather.Description + bullet;
				if (Weather.Temperature.HasValue) {
					string unit = units == Units.Standard ? "F" : "C";
					double temperature = Weather.Temperature.Value;
					if (units == Units.Standard) {
						// For example, 20 °C becomes 68°F, giving a line such as "Sunny • 68°F •
						// UV: High • Wind: 6 mph".
						temperature = Calculator.CelsiusToFahrenheit(temperature);
					}
					info += temperature.ToString("0") + "°" + unit + bullet;
				}

				if (!string.IsNullOrEmpty(Weather.UvIndexDescription)) {
					info += "UV: " + Weather.UvIndexDescription + bullet;
				}

				if (Weather.WindSpeed.HasValue) {
					string unit = units == Units.Standard ? " mph" : " km/h";
					double windSpeed = Weather.WindSpeed.Value;
					if (units == Units.Standard) {
						windSpeed = Calculator.KmPerHourToMilesPerHour(windSpeed);
					}
					// Math.Abs shows a negative wind reading as its magnitude. Wind comes last and
					// has no bullet after it.
					info += "Wind: " + Math.Abs(windSpeed).ToString("0") + unit;
				}

				text.Text = info;
			}
		}
	}
}
