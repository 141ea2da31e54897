using PoolMath.Data;
using CydeBex.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhAdvicePage : ContentPage
    {
        PhAdviceViewModel viewModel;
        public PhAdvicePage()
        {
            EventService.OpenPage<PhAdvicePage>();
            Pool p = DataClient.Instance.CurrentPool;
            // With no current pool or overview, both readings reach the view model as null rather
            // than throwing.
            viewModel = new PhAdviceViewModel(p?.Overview?.Ph, p?.Overview?.LastPH);
            viewModel.Parent = this;
            BindingContext = viewModel;
            InitializeComponent();
            App.SetAccentColors("PhAccentColor");
        }

        protected override void OnAppearing()
        {
            // Reapplied on every appearance because OnDisappearing switches the accent back to the
            // bar colour.
            App.SetAccentColors("PhAccentColor");
            base.OnAppearing();
            DisplayService.KeepScreenOn = true;
            // Focus goes to the target entry each time the page shows.
            targetValue.Focus();
        }

        protected override void OnDisappearing()
        {
            // Leaving the page runs the view model's cancel command, but only when it reports it
            // can execute.
            if(viewModel.CancelCommand.CanExecute(null)) viewModel.CancelCommand.Execute(null);
            App.SetAccentColors("BarBackgroundColor", true);
            // Undoes the keep-screen-on set in OnAppearing.
            DisplayService.KeepScreenOn = false;
            base.OnDisappearing();
        }
    }
}
