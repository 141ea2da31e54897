/*
 * Builds a view model from the current pool's overview values, binds it to the page, and while the
 * page is shown applies the Cya accent colours, keeps the screen on and focuses the target entry;
 * leaving the page cancels through the view model and restores the default accent and screen
 * behaviour.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CyaAdvicePage : ContentPage
    {
        private CyaAdviceViewModel viewModel;

		public CyaAdvicePage()
		{
            #region Create & Bind view model

            EventService.OpenPage<CyaAdvicePage>();

            var pool = DataClient.Instance.CurrentPool;
            // When no pool or overview is loaded, both arguments are passed as null.
            viewModel = new CyaAdviceViewModel(pool?.Overview?.Cya, pool?.Overview?.LastCYA);
            viewModel.Parent = this;
            BindingContext = viewModel;

            InitializeComponent();

            App.SetAccentColors("CyaAccentColor");

            #endregion
        }

        protected override void OnAppearing()
        {
            // This is reapplied on every appearance because OnDisappearing switches the accent
            // back to BarBackgroundColor.
            App.SetAccentColors("CyaAccentColor");
            base.OnAppearing();
			DisplayService.KeepScreenOn = true;
			targetValue.Focus();
		}

        protected override void OnDisappearing()
        {
            // The cancel command is run only when it currently reports that it can execute.
            if (viewModel.CancelCommand.CanExecute(null))
            {
                viewModel.CancelCommand.Execute(null);
            }

            // This undoes the accent and keep-screen-on settings made in OnAppearing.
            App.SetAccentColors("BarBackgroundColor", true);
            DisplayService.KeepScreenOn = false;
            base.OnDisappearing();
        }
    }
}
