/*
 * Shows the pool overview page, bound to an OverviewViewModel, and tells every bound property to
 * refresh when the pool is switched, updated or its overview changes, and each time the page
 * appears. After each refresh it queues a TimestampDisplay message on the main thread. Dispose
 * removes the three subscriptions, so it should be called when the page is discarded.
 */
using System;
using Xamarin.Forms;

namespace CydeBex
{
    public partial class OverviewPage : ContentPage, IDisposable
    {
        OverviewViewModel viewModel;

        public OverviewPage()
        {
            IconImageSource = ImageSource.FromFile("overview.png");

            InitializeComponent();

            // Android takes the refresh spinner colour from the Primary resource, other platforms
            // from PrimaryTextColor; dynamic resources follow later theme changes.
            if (Device.RuntimePlatform == Device.Android)
                refreshView.SetDynamicResource(RefreshView.RefreshColorProperty, "Primary");
            else
                refreshView.SetDynamicResource(RefreshView.RefreshColorProperty, "PrimaryTextColor");

			// Removes the first toolbar item by position on every platform except UWP.
			if (Device.RuntimePlatform != Device.UWP)
				ToolbarItems.RemoveAt(0);

			BindingContext = viewModel = new OverviewViewModel();

            MessagingService.Subscribe(MessageType.PoolSwitch, this, () =>
            {
                viewModel.NotifyAllPropertiesChanged();
            });

            MessagingService.Subscribe(MessageType.PoolUpdated, this, () =>
            {
                viewModel.NotifyAllPropertiesChanged();
            });

            MessagingService.Subscribe(MessageType.PoolOverviewChanged, this, () =>
            {
                viewModel.NotifyAllPropertiesChanged();
            });
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            InvokeAppearing();
        }




        /// <summary>
        /// Public so the refresh can be triggered directly as well as from OnAppearing.
        /// </summary>
        public void InvokeAppearing()
        {
            viewModel.NotifyAllPropertiesChanged();

            // Need to wait for update of last and next cells, before sending update timestamps signal
            Device.BeginInvokeOnMainThread(() =>
            {
                MessagingService.Send(MessageType.TimestampDisplay, this);
            });
        }


        /// <summary>
        /// Unsubscribes this page from the three pool messages subscribed in the constructor.
        /// </summary>
        public void Dispose()
        {
            MessagingService.Unsubscribe(MessageType.PoolSwitch, this);
            MessagingService.Unsubscribe(MessageType.PoolUpdated, this);
            MessagingService.Unsubscribe(MessageType.PoolOverviewChanged, this);
        }
    }
}
