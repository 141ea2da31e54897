using PoolMath.Data;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex
{
    /// <summary>
    /// Advice page for the Calcite Saturation Index
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CsiAdvicePage : ContentPage
    {
        readonly CsiAdviceViewModel viewModel;

        /// <summary>
        /// Create a new instance for the current pool
        /// </summary>
        public CsiAdvicePage()
        {
            EventService.OpenPage<CsiAdvicePage>(false);
            InitializeComponent();
            var pool = DataClient.Instance.CurrentPool;
            // Overview and CSI may be missing for a new pool, so null is passed through and the
            // view model starts without stored values.
            viewModel = new CsiAdviceViewModel(Navigation, pool?.Overview?.CSI, pool?.Overview?.LastCSI);
            BindingContext = viewModel;
            App.SetAccentColors("CsiAccentColor", false, null);
        }

        /// <summary>
        /// Applies the page accent colors and keeps the screen on
        /// </summary>
        protected override void OnAppearing()
        {
            // Set again here as well as in the constructor, since the accent is reset to the
            // default whenever this page disappears and then reappears.
            App.SetAccentColors("CsiAccentColor", false, null);
            base.OnAppearing();
            DisplayService.KeepScreenOn = true;
        }

        /// <summary>
        /// Restores the default accent colors and lets the screen turn off
        /// </summary>
        protected override void OnDisappearing()
        {
            App.SetAccentColors("BarBackgroundColor", true, null);
            // The flag must be cleared when leaving, or the screen would stay awake on every later
            // page.
            DisplayService.KeepScreenOn = false;
            base.OnDisappearing();
        }
    }
}
