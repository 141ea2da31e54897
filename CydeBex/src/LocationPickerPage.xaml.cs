/*
 * Builds a view model from a pool and a save flag, binds the page to it, and starts a location
 * lookup when the page appears without a zip.
 */
using Xamarin.Forms;

namespace CydeBex {
    public partial class LocationPickerPage : ContentPage {
        LocationPickerViewModel viewModel;

        public LocationPickerPage(PoolMath.Data.Pool pool, bool shouldSave) {
            InitializeComponent();
            viewModel = new LocationPickerViewModel(pool, shouldSave);
            BindingContext = viewModel;
        }

        protected override void OnAppearing() {
            base.OnAppearing();

            // This runs on every appearance, so returning to the page retries the lookup while Zip
            // stays empty.
            if (string.IsNullOrEmpty(viewModel.Zip) && viewModel.FindLocationCommand.CanExecute(null)) {
                viewModel.FindLocationCommand.Execute(null);
            }
        }
    }
}
