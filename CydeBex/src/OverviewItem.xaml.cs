/*
 * Shows one reading as a tappable tile with a title, the value, a min ↔ max target range, a time
 * label and an alert icon. Its state lives in bindable properties, and each change passes through
 * OnPropertyChanged, which rewrites only the labels tied to that property. The constructor
 * subscribes to timestamp-display messages and re-raises the Time change so the relative time text
 * refreshes; Dispose drops that subscription. A tap runs TapCommand when it can execute.
 */
using Humanizer;
using PoolMath.Data;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace CydeBex
{
	public partial class OverviewItem : ContentView, IDisposable
	{
		public static readonly BindableProperty TitleProperty = BindableProperty.Create ("Title", typeof(string), typeof(OverviewItem), string.Empty, BindingMode.TwoWay);
		public static readonly BindableProperty ValueProperty = BindableProperty.Create ("Value", typeof(double?), typeof(OverviewItem), null, BindingMode.TwoWay);
		public static readonly BindableProperty TimeProperty = BindableProperty.Create ("Time", typeof(DateTime?), typeof(OverviewItem), null, BindingMode.TwoWay);
		public static readonly BindableProperty TargetMinProperty = BindableProperty.Create ("TargetMin", typeof(double?), typeof(OverviewItem), null, BindingMode.TwoWay);
		public static readonly BindableProperty TargetMaxProperty = BindableProperty.Create ("TargetMax", typeof(double?), typeof(OverviewItem), null, BindingMode.TwoWay);
		public static readonly BindableProperty TargetIdealMinProperty = BindableProperty.Create ("TargetIdealMin", typeof(double?), typeof(OverviewItem), null, BindingMode.TwoWay);
		public static readonly BindableProperty TargetIdealMaxProperty = BindableProperty.Create ("TargetIdealMax", typeof(double?), typeof(OverviewItem), null, BindingMode.TwoWay);
		/// <summary>
		/// The value is used as a resource key in SetDynamicResource below, not parsed as a colour,
		/// so "Black" must name a resource.
		/// </summary>
		public static readonly BindableProperty ChemicalColorProperty = BindableProperty.Create ("ChemicalColor", typeof(string), typeof(OverviewItem), "Black", BindingMode.TwoWay);
		public static readonly BindableProperty ShowRecommendationsProperty = BindableProperty.Create ("ShowRecommendations", typeof(bool), typeof(OverviewItem), true, BindingMode.TwoWay);
		public static readonly BindableProperty ValueFormatProperty = BindableProperty.Create ("ValueFormat", typeof(string), typeof(OverviewItem), null, BindingMode.TwoWay);
		public static readonly BindableProperty TapCommandProperty = BindableProperty.Create ("TapCommand", typeof(System.Windows.Input.ICommand), typeof(OverviewItem), null, BindingMode.TwoWay);
		public static readonly BindableProperty RangeTitleTextProperty = BindableProperty.Create("RangeTitleText", typeof(string), typeof(OverviewItem), "goal", BindingMode.TwoWay);
		public OverviewItem ()
		{
			InitializeComponent ();

			// At this point the target properties still hold their null defaults, so this shows
			// "-- ↔ --" until OnPropertyChanged rebuilds the text.
			var min = TargetMin.HasValue ? TargetMin.Value.ToString (ValueFormat) : "--";
			var max = TargetMax.HasValue ? TargetMax.Value.ToString (ValueFormat) : "--";

			this.targetDisplay.Text = min + " ↔ " + max;

			// The callback touches labels, so it is marshalled to the main thread. Raising "Time"
			// without changing the value reruns the Time branch, which recomputes "today" or the
			// humanized age against the current clock.
			MessagingService.Subscribe (MessageType.TimestampDisplay, this, () => {
				Device.BeginInvokeOnMainThread (
					() => { 
						OnPropertyChanged ("Time");
					});
			});
		}

		/// <summary>
		/// Zero margin on UWP outside WASM; two units on the left and right everywhere else.
		/// </summary>
		public Thickness TopAccentMargin =>
		   Device.RuntimePlatform == "UWP" && !App.IsWASM
					? new Thickness(0, 0, 0, 0)
					: new Thickness(2, 0, 2, 0);

		public void Dispose ()
		{
			// Without this the messaging service keeps its subscription for this tile.
			MessagingService.Unsubscribe (MessageType.TimestampDisplay, this);
		}

		void Handle_Tapped (object sender, System.EventArgs e)
		{      
			// Null is passed to both CanExecute and Execute, so the command gets no parameter.
			if (TapCommand != null && TapCommand.CanExecute (null))
				TapCommand.Execute (null);
		}


		public string Title {
			get { return (string)GetValue (TitleProperty); }
			set { SetValue (TitleProperty, value); }
		}
		public double? Value {
			get { return (double?)GetValue (ValueProperty); }
			set { SetValue (ValueProperty, value); }
		}
		public DateTime? Time {
			get { return (DateTime?)GetValue (TimeProperty); }
			set { SetValue (TimeProperty, value); }
		}
		public double? TargetMin {
			get { return (double?)GetValue (TargetMinProperty); }
			set { SetValue (TargetMinProperty, value); }

		}
		public double? TargetMax {
			get { return (double?)GetValue (TargetMaxProperty); }
			set { SetValue (TargetMaxProperty, value); }

		}
		public double? TargetIdealMin {
			get { return (double?)GetValue (TargetIdealMinProperty); }
			set { SetValue (TargetIdealMinProperty, value); }

		}
		public double? TargetIdealMax {
			get { return (double?)GetValue (TargetIdealMaxProperty); }
			set { SetValue (TargetIdealMaxProperty, value); }

		}
		public string ChemicalColor {
			get { return (string)GetValue (ChemicalColorProperty); }
			set { SetValue (ChemicalColorProperty, value); }
		}

		public bool ShowRecommendations {
			get { return (bool)GetValue (ShowRecommendationsProperty); }
			set { SetValue (ShowRecommendationsProperty, value); }
		}
		public string ValueFormat {
			get { return (string)GetValue (ValueFormatProperty); }
			set { SetValue (ValueFormatProperty, value); }
		}
		public System.Windows.Input.ICommand TapCommand {
			get { return (System.Windows.Input.ICommand)GetValue (TapCommandProperty); }
			set { SetValue (TapCommandProperty, value); }
		}
		public string RangeTitleText
		{
			get { return (string)GetValue(RangeTitleTextProperty); }
			set { SetValue(RangeTitleTextProperty, value); }
		}
		/// <summary>
		/// The base call comes first so bindings see the change. Each branch below redraws only the
		/// labels that depend on the named property.
		/// </summary>
		protected override void OnPropertyChanged (string propertyName = null)
		{
			base.OnPropertyChanged (propertyName);

			if (propertyName == TitleProperty.PropertyName) {
				title.Text = Title;
			} else if (propertyName == ValueProperty.PropertyName
				|| propertyName == ValueFormatProperty.PropertyName
				|| propertyName == TargetMinProperty.PropertyName
				|| propertyName == TargetMaxProperty.PropertyName
				|| propertyName == TargetIdealMinProperty.PropertyName
				|| propertyName == TargetIdealMaxProperty.PropertyName) {
				// Only a tile titled exactly "TEMP" gets a degree sign appended to its value.
				if (Title == "TEMP") {
					valueDisplay.Text = Value.HasValue ? Value.Value.ToString (ValueFormat) + "°" : "--";
				} else {
					valueDisplay.Text = Value.HasValue ? Value.Value.ToString (ValueFormat) : "--";
				}
				var minS = "--";
				if (TargetMin.HasValue) {
					// Targets of 1000 or more are shortened, for example 1500 gives "1.5k".
					// Smaller targets use ValueFormat. The value itself is never shortened.
					if (TargetMin.Value >= 1000)
						minS = (TargetMin.Value / 1000.0).ToString ("0.0") + "k";
					else
						minS = TargetMin.Value.ToString (ValueFormat);
				}
				var maxS = "--";

				if (TargetMax.HasValue) {
					if (TargetMax.Value >= 1000)
						maxS = (TargetMax.Value / 1000.0).ToString ("0.0") + "k";
					else
						maxS = TargetMax.Value.ToString (ValueFormat);
				}
				targetDisplay.Text = minS + " ↔ " + maxS;

				// Temperature never gets an alert icon, and with no value the icon is hidden.
				if (Value != null && Title != "TEMP") {
					var val = Value.Value;
					// If the icon source is not a FontImageSource, its visibility is left as it
					// was.
					if (warningImage.Source is FontImageSource fis) {
						var color = StyleHelper.AlertRecommendedColor;
						var showAlert = false;
						// The ideal range is checked first. A value outside it takes the ideal
						// colour but is shown only when neither hide flag on the current pool is
						// set; a missing pool counts as not hidden.
						if (TargetIdealMin != null && TargetIdealMax != null) {
							if (val < TargetIdealMin || val > TargetIdealMax) {
								color = StyleHelper.AlertIdealColor;
								if (!(DataClient.Instance?.CurrentPool?.HideIdealRangeAlerts ?? false) && !(DataClient.Instance?.CurrentPool?.HideRecommendedRangeAlerts ?? false)) {
									showAlert = true;
								} else {
									showAlert = false;
								}
							}
						}
						// The recommended check runs last and overrides the ideal one. It always
						// shows the icon, whatever the hide flags. For example, with an ideal
						// range of 7.4–7.6 and a recommended range of 7.2–7.8, a value of 7.3 gets
						// the ideal colour, while 7.0 gets the recommended colour.
						if (TargetMin != null && TargetMax != null) {
							if (val < TargetMin || val > TargetMax) {
								color = StyleHelper.AlertRecommendedColor;
								showAlert = true;
							}
						}
						fis.Glyph = FontGlyphs.Alert;
						fis.Color = color;
						warningImage.IsVisible = showAlert;
					}
				} else {
					warningImage.IsVisible = false;
				}

			} else if (propertyName == TimeProperty.PropertyName) {
				// Without a subscription the label is fixed text and the timestamp is ignored.
				if (!SubscriptionHelper.IsSubscribed) {
					timeDisplay.Text = "last test";
				} else {
					if (Time == null) {
						timeDisplay.Text = "no logs";
					} else {
						var now = DateTime.UtcNow;
						// The "today" test compares calendar parts against UTC now, while the
						// humanized text uses the time converted to local, so near midnight the
						// two views can disagree.
						if (Time.Value.Year == now.Year && Time.Value.Month == now.Month && Time.Value.Day == now.Day)
							timeDisplay.Text = "today";
						else
							timeDisplay.Text = Time.Value.ToLocalTime ().Humanize (false);
					}
				}

			} else if (propertyName == ChemicalColorProperty.PropertyName) {
				// The property is set as a dynamic resource, so the colour follows later changes
				// to that resource.
				title.SetDynamicResource (Label.TextColorProperty, ChemicalColor);
				targetDisplay.SetDynamicResource (Label.TextColorProperty, ChemicalColor);
				targetLabel.SetDynamicResource (Label.TextColorProperty, ChemicalColor);
				// The effect is added only once, so repeated colour changes don't stack duplicate
				// effects on the outline; each Resolve gives a new instance, so it is found by id.
				var fx = Effect.Resolve ("CydeBex.RoundTheCornersEffect");
				// The effect is found by ResolveId because each Resolve call gives a new instance.
				if (!outline.Effects.Any (e => e.ResolveId == fx.ResolveId)) {
					outline.Effects.Add (fx);
				}
				// The outline background uses the same resource key as the text colours.
				RoundTheCornersEffect.SetBackgroundColorResource (outline, ChemicalColor);

			} else if (propertyName == ShowRecommendationsProperty.PropertyName) {
				// The range text, its label and the arrow are hidden or shown together.
				targetDisplay.IsVisible = ShowRecommendations;
				targetLabel.IsVisible = ShowRecommendations;
				arrowImage.IsVisible = ShowRecommendations;
			}

			else if (propertyName == RangeTitleTextProperty.PropertyName)
			{
				// The default text, "goal", comes from the property default when the property is
				// created.
				targetLabel.Text = RangeTitleText;
			}
		}
	}
}
