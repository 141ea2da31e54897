/*
 * Lets the user buy or restore a yearly in-app subscription. On appearing on iOS or Android, it
 * shows that store's section and loads product info through SubscriptionHelper.Service; the
 * subscribe button is enabled and the price filled in only when a product comes back. On other
 * platforms the button is enabled straight away. The purchase and restore handlers show a HUD
 * around the service call, then alert and close the page on success. Other handlers open external
 * web pages through IWebNavigationService.
 */
using Plugin.InAppBilling;
using System;
using System.Linq;
using CydeBex.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace CydeBex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubscribePage : ContentPage
    {
        public SubscribePage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (Device.RuntimePlatform == "iOS" || Device.RuntimePlatform == "Android")
            {
                // iOS and Android are checked separately, so exactly one store section becomes
                // visible.
                if (Device.RuntimePlatform == "iOS")
                {
                    apple.IsVisible = true;
                }
                if (Device.RuntimePlatform == "Android")
                {
                    google.IsVisible = true;
                }
                activityPrice.IsRunning = true;
                // When p is null, this method does not enable the button, and the price label is
                // later shown with whatever text it already held.
                InAppBillingProduct p = await SubscriptionHelper.Service.GetProductInfo();
                if (p != null)
                {
                    buttonSubscribe.IsEnabled = true;
                    buttonSubscribe.IsVisible = true;
                    buttonSubscribe.BackgroundColor = Color.Green;
                    labelPrice.Text = "Pool Math Premium Subscription is " + p.LocalizedPrice + " " + p.CurrencyCode + " for 1 Year.";
                }
                // The spinner is stopped and the label revealed whether or not product info
                // arrived.
                activityPrice.IsRunning = false;
                activityPrice.IsVisible = false;
                labelPrice.IsVisible = true;
            }
            else
            {
                buttonSubscribe.IsEnabled = true;
                buttonSubscribe.IsVisible = true;
                buttonSubscribe.BackgroundColor = Color.Green;
            }
        }
        private async void Subscribe_Clicked(System.Object sender, System.EventArgs e)
        {
            HudService.ShowHud("Loading...");
            bool done = false;
            // The finally block dismisses the HUD even if Subscribe throws; the exception then
            // escapes this async void handler.
            try
            {
                done = await SubscriptionHelper.Service.Subscribe();
            }
            finally
            {
                HudService.Dismiss();
            }

            // A false result shows nothing, unlike Restore_Clicked, which reports a failure.
            if (done)
            {
                await DialogService.DisplayAlert("Subscription Actived", "Your subscription has been activated, thanks!", "OK");
                // A toolbar item named "Cancel" selects PopModalAsync; without one the page is
                // popped from the navigation stack instead.
                if ((ToolbarItems.Any(t => t.Name.Equals("Cancel"))))
                {
                    await Navigation.PopModalAsync(true);
                }
                else
                {
                    await Navigation.PopAsync(true);
                }
            }
        }

        private async void Restore_Clicked(System.Object sender, System.EventArgs e)
        {
            HudService.ShowHud("Checking...");
            bool done = false;
            try
            {
                // As in Subscribe_Clicked, the finally block guarantees the HUD is dismissed
                // before any alert appears.
                done = await SubscriptionHelper.Service.RestoreSubscription(false);
            }
            finally
            {
                HudService.Dismiss();
            }
            if (done)
            {
                await DialogService.DisplayAlert("Subscription Restored", "Your subscription was successfully restored!", "OK");
                if ((ToolbarItems.Any(t => t.Name.Equals("Cancel"))))
                {
                    await Navigation.PopModalAsync(true);
                }
                else
                {
                    await Navigation.PopAsync(true);
                }
            }
            else
            {
                // Reached when the restore call returns false; the page stays open.
                await DialogService.DisplayAlert("No Subscription Found", "Sorry, We couldn't find a valid subscription.", "OK");
            }
        }

        private async void Add_Clicked(System.Object sender, System.EventArgs e)
        {
        }

        private async void PrivacyPolicy_Clicked(System.Object sender, System.EventArgs e)
        {
            // The navigation service is resolved from DependencyService on each tap.
            await DependencyService.Get<IWebNavigationService>().Navigate("http://app.example/privacy/");

        }

        private async void PlayStoreCancel_Tapped(System.Object sender, System.EventArgs e)
        {
            // Opens the store's help page on cancelling a subscription.
            await DependencyService.Get<IWebNavigationService>().Navigate("https://support.google.com/googleplay/answer/7018481");
        }
    }
}
