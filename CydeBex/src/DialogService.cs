/*
 * Shows alerts and action sheets, mostly on the app's main page. The network-error dialog hops to
 * the UI thread and finishes only once the user dismisses it.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CydeBex
{

    public static class DialogService
    {
        public static async Task DisplayGenericNetworkErrorDialog()
        {
            // Carries the result of the alert shown inside the main-thread callback back to the
            // caller. Awaiting this method therefore waits for the dismissal, not just for the
            // scheduling.
            var tcsAlert = new TaskCompletionSource<object>();

            Device.BeginInvokeOnMainThread(async () =>
            {
                await App.Instance.MainPage.DisplayAlert(
                    LocalizedStrings.Instance.GenericNetworkErrorTitle,
                    LocalizedStrings.Instance.GenericNetworkErrorMessage,
                    LocalizedStrings.Instance.Ok);
                tcsAlert.TrySetResult(null);
            });

            await tcsAlert.Task;
        }

        public static Task<bool> DisplayAlert(string title, string message, string accept, string cancel) => App.Instance.MainPage.DisplayAlert(title, message, accept, cancel);

        public static Task DisplayAlert(string title, string message, string cancel) => App.Instance.MainPage.DisplayAlert(title, message, cancel);

        public static Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons) => App.Instance.MainPage.DisplayActionSheet(title, cancel, destruction, buttons);
        /// <summary>
        /// Shows the sheet on the page passed in rather than on App.Instance.MainPage.
        /// </summary>
        public static Task<string> DisplayActionSheet(Page currentPage, string title, string cancel, string destruction, params string[] buttons) => currentPage.DisplayActionSheet(title, cancel, destruction, buttons);
    }
}
