/*
 * Shows total alkalinity advice bound to a view model built from the current pool's alkalinity
 * readings. While visible, it applies alkalinity accent colors, keeps the screen awake and focuses
 * the target field. Leaving runs the view model's cancel command and restores default colors.
 */
using LiteDB;
using PoolMath.Data;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TaAdvicePage : ContentPage
	{
		TaAdviceViewModel viewModel;

		public TaAdvicePage()
		{
			EventService.OpenPage<TaAdvicePage>();

			var currentPool = DataClient.Instance.CurrentPool;
			// With no pool or overview, both readings pass as null.
			viewModel = new TaAdviceViewModel(currentPool?.Overview?.TotalAlkalinity, currentPool?.Overview?.LastTA);
			viewModel.Parent = this;
			BindingContext = viewModel;

			InitializeComponent();

			App.SetAccentColors("TotalAlkalinityAccentColor");
		}

		protected override void OnAppearing()
		{
			// Reapplied on each appearance because OnDisappearing resets the colors.
			App.SetAccentColors("TotalAlkalinityAccentColor");

			base.OnAppearing();

			DisplayService.KeepScreenOn = true;
			targetValue.Focus();
		}

		protected override void OnDisappearing()
		{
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
