/*
 * Shows calcium hardness advice for the current pool. The constructor builds the view model from
 * the pool's current and last readings, and passes nulls when there is no pool or overview. On
 * appearing, the page sets accent colors and keeps the screen on. On leaving, it runs the cancel
 * command if allowed and restores both settings.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex
{
    public partial class ChAdvicePage : ContentPage
    {
        private ChAdviceViewModel viewModel;

        public ChAdvicePage()
        {
            EventService.OpenPage<ChAdvicePage>(false);

            var pool = DataClient.Instance.CurrentPool;
            this.viewModel = new ChAdviceViewModel(pool?.Overview?.CalciumHardness, pool?.Overview?.LastCH);
            this.viewModel.Parent = this;
            // The context is set before InitializeComponent so XAML bindings resolve against the
            // view model when loaded.
            this.BindingContext = viewModel;

            InitializeComponent();
            App.SetAccentColors("CalciumHardnessAccentColor");
        }

        protected override void OnAppearing()
        {
            App.SetAccentColors("CalciumHardnessAccentColor");

            base.OnAppearing();
            DisplayService.KeepScreenOn = true;

            targetValue.Focus();
        }

        protected override void OnDisappearing()
        {
            // The cancel command is only executed when CanExecute allows it.
            if (this.viewModel.CancelCommand.CanExecute(null))
                this.viewModel.CancelCommand.Execute(null);

            App.SetAccentColors("BarBackgroundColor", true);

            DisplayService.KeepScreenOn = false;

            base.OnDisappearing();
        }
    }
}
