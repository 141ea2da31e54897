/*
 * Shows a loading page whose activity indicator spins and is visible only while the page is on
 * screen.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex
{
    public partial class BlankLoadingPage : ContentPage
    {
        public BlankLoadingPage()
        {
            InitializeComponent();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // It is stopped and hidden on leaving, and OnAppearing turns it back on when the page
            // returns.
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            activityIndicator.IsRunning = true;
            activityIndicator.IsVisible = true;
        }
    }
}
