/*
 * Shows free chlorine advice for the current pool, with the screen kept awake and an accent colour
 * applied while visible; leaving clears the pool's entered-CYA flag, runs the cancel command when
 * allowed, and restores the bar colour.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace CydeBex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FreeChlorineAdvicePage : ContentPage
	{
		private FreeChlorineAdviceViewModel viewModel;


		public FreeChlorineAdvicePage()
		{
			EventService.OpenPage<FreeChlorineAdvicePage>(false);

			// Either value is null when there is no current pool or overview.
			viewModel = new FreeChlorineAdviceViewModel(
							DataClient.Instance.CurrentPool?.Overview?.FreeChlorine,
							DataClient.Instance.CurrentPool?.Overview?.LastFC);


			viewModel.Parent = this;
			// The binding context is set before the XAML loads, so bindings resolve against the
			// view model.
			BindingContext = viewModel;


			InitializeComponent();

			App.SetAccentColors("FreeChlorineAccentColor");
		}


		protected override void OnAppearing()
		{
			App.SetAccentColors("FreeChlorineAccentColor");

			base.OnAppearing();

			DisplayService.KeepScreenOn = true;
			targetValue.Focus();
		}


		protected override void OnDisappearing()
		{
			if (viewModel?.Pool != null)
			{
				viewModel.Pool.UseCyaEntered = false;
			}

			if (viewModel.CancelCommand.CanExecute(null))
			{
				viewModel.CancelCommand.Execute(null);
			}

			App.SetAccentColors("BarBackgroundColor", true);
			DisplayService.KeepScreenOn = false;

			base.OnDisappearing();
		}
	}
}
