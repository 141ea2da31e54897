/*
 * Shows salt advice for the current pool by binding the page to a view model built from its salt
 * readings, applying the salt accent colors and keeping the screen on while visible, then
 * cancelling pending work when the page closes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PoolMath;
using PoolMath.Data;

namespace CydeBex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SaltAdvicePage : ContentPage
	{
		SaltAdviceViewModel viewModel;

		public SaltAdvicePage()
		{
			EventService.OpenPage<SaltAdvicePage>(false);

			// Instantiate the view model first.
			Pool currentPool = DataClient.Instance.CurrentPool;
			// Null-conditional access passes null for both readings when there is no current pool
			// or overview.
			this.viewModel = new SaltAdviceViewModel(currentPool?.Overview?.Salt, currentPool?.Overview?.LastSalt)
			{
				Parent = this
			};
			this.BindingContext = viewModel;

			InitializeComponent();
            App.SetAccentColors("SaltAccentColor", false, null);
		}

		protected override void OnAppearing()
		{
			App.SetAccentColors("SaltAccentColor", false, null);
			base.OnAppearing();
			DisplayService.KeepScreenOn = true;
			this.targetValue.Focus();
		}

		protected override void OnDisappearing()
		{
			// The cancel command runs on leaving only when it reports it can execute.
			if (this.viewModel.CancelCommand.CanExecute(null))
			{
				this.viewModel.CancelCommand.Execute(null);
			}
			App.SetAccentColors("BarBackgroundColor", true, null);
			DisplayService.KeepScreenOn = false;
			base.OnDisappearing();
		}
	}
}
