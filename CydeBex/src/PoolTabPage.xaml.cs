/*
 * Builds a tabbed page with an Overview tab, a "New Log" action tab on every platform except UWP,
 * and a Logs tab, with bottom tabs on Android. The New Log tab is never left selected: choosing it
 * switches back to the tab selected before it and, if a pool is current, asks the view model to
 * add a new log. While the page is visible it listens for tab changes and pool-switch messages,
 * which keep the title set to the current pool's name. Both are removed again on disappearing.
 */
using System;
using PoolMath;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using AndroidTabbed = Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage;
using TabbedPage = Xamarin.Forms.TabbedPage;
using Page = Xamarin.Forms.Page;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace CydeBex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PoolTabPage : TabbedPage
    {
        OverviewPage overview;
        TimelinePage timelinePage;
        /// <summary>
        /// Last tab selected other than the New Log tab; it is restored when New Log is tapped and
        /// starts as the overview.
        /// </summary>
        Page lastPage;
        ContentPage addPage;
        PoolTabPageViewModel viewModel = new PoolTabPageViewModel();

        #region Inits

        public PoolTabPage()
        {
            InitializeComponent();

            this.On<Xamarin.Forms.PlatformConfiguration.Android>()
                .SetToolbarPlacement(ToolbarPlacement.Bottom);

            this.On<Xamarin.Forms.PlatformConfiguration.iOS>()
                .SetLargeTitleDisplay(LargeTitleDisplayMode.Never);

            using (PerformanceTracker.Track("PoolOverViewPage.ctor"))
            {
                overview = new OverviewPage { Title = "Overview" };
                Children.Add(overview);
            }

            // On UWP addPage stays null and no New Log tab is added.
            if (Device.RuntimePlatform != Device.UWP)
            {
                addPage = new ContentPage
                {
                    Title = "New Log",
                    IconImageSource = "plus.png"
                };

                addPage.SetDynamicResource(BackgroundColorProperty, "ColorPageBackground");

                Children.Add(addPage);
            }

            using (PerformanceTracker.Track("PoolLogsPage.ctor"))
            {
                timelinePage = new TimelinePage() { Title = "Logs" };
                this.Children.Add(timelinePage);

            }

            this.lastPage = overview;
        }

        public void ShowOverview()
        {
            SelectedItem = overview;
        }
		#endregion

		protected override void OnAppearing()
        {
            base.OnAppearing();

            App.Instance.IsMenuGestureEnabled = true;
            // Paired with the removal in OnDisappearing, so repeated appearances don't attach the
            // handler more than once.
            CurrentPageChanged += Handle_CurrentPageChanged;

            MessagingService.Subscribe(MessageType.PoolSwitch, this, () => Device.BeginInvokeOnMainThread(SetTitle));
            this.Title = DataClient.Instance?.CurrentPool?.Name ?? "Pool Math";
        }

        protected override void OnDisappearing()
        {
            // For the Menu gesture
            App.Instance.IsMenuGestureEnabled = false;
            MessagingService.Unsubscribe(MessageType.PoolSwitch, this);
            CurrentPageChanged -= Handle_CurrentPageChanged;

            base.OnDisappearing();
        }

        void Handle_CurrentPageChanged(object sender, EventArgs e)
        {
            if (CurrentPage == addPage)
            {
                // Captured now so the queued switch returns to the tab selected before New Log.
                Page page = lastPage;
                // This switch raises the event again, and that call records page as lastPage, so
                // the add tab is never stored.
                Device.BeginInvokeOnMainThread(() => CurrentPage = page);

                // With no current pool, the tap only switches back and no log is added.
                if (DataClient.Instance.CurrentPool == null)
					return;

                Device.BeginInvokeOnMainThread(async () => await viewModel.AddNewLog());

                return;
            }

            this.lastPage = CurrentPage;
        }

        /// <summary>
        /// Same fallback title as OnAppearing, used when a PoolSwitch message arrives.
        /// </summary>
        void SetTitle() => this.Title = DataClient.Instance?.CurrentPool?.Name ?? "Pool Math";
	}
}
