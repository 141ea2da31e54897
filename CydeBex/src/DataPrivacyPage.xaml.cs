/*
 * Shows a data privacy page bound to a view model that gets the page's navigation, share flag and
 * completion callback.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex
{
    public partial class DataPrivacyPage : ContentPage
	{
        private DataPrivacyViewModel viewModel;

        public DataPrivacyPage(bool shareEnabled, Action<bool> onCompleted)
        {
            InitializeComponent();

            viewModel = new DataPrivacyViewModel(this.Navigation, shareEnabled, onCompleted);
            this.BindingContext = viewModel;
        }

        /// <summary>
        /// Each click looks up the web navigation service through DependencyService and awaits its
        /// opening of the privacy policy address.
        /// </summary>
        async void PrivacyPolicy_Clicked(System.Object sender, System.EventArgs e) => await DependencyService.Get<CydeBex.Services.IWebNavigationService>().Navigate("http://mobile-app.example/privacy/");
    }
}
