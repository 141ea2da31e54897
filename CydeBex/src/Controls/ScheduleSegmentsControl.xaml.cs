/*
 * A Xamarin.Forms view whose content comes from its XAML, compiled at build time, with handlers
 * for property changes raised by time pickers.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ScheduleSegmentsControl : ContentView
	{
		public ScheduleSegmentsControl()
		{
			// Builds the children declared in XAML; named elements are null until this runs.
			InitializeComponent();
		}

		protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
		}

		private void StartTimePicker_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
		}

		private void EndTimePicker_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Picks out changes to the Time property, so other picker property changes are
			// skipped.
			if (e.PropertyName == TimePicker.TimeProperty.PropertyName)
			{
			}
		}


		private void ValidateTimes()
		{
		}
	}
}
