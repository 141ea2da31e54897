using Xamarin.Forms;

namespace CydeBex
{
    public partial class NoPoolsPage : ContentPage
    {
        /// <summary>
        /// Placeholder shown while there are no pools; the spinner starts running from the XAML.
        /// </summary>
        public NoPoolsPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs again when the page is shown again after OnDisappearing stopped it.
            activityIndicator.IsRunning = true;
        }

        protected override void OnDisappearing()
        {
            // The XAML starts the spinner, so it only stops here when the page is left.
            activityIndicator.IsRunning = false;
            base.OnDisappearing();
        }
    }
}
