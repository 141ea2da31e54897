/*
 * Runs the side menu page: it binds a new view model, reloads the menu when the
 * subscription-visibility property or the shared pool collection changes, and on a tap either
 * switches to the chosen pool or runs the item's command, then hides the drawer. Dispose releases
 * the messaging subscription and the Pools handler.
 */
using System;

using Xamarin.Forms;

using Plugin.InAppBilling;

namespace CydeBex
{
    public partial class MenuPage : ContentPage, IDisposable
    {
        private MenuViewModel viewModel;

        public MenuPage()
        {
            viewModel = new MenuViewModel();
            BindingContext = viewModel;
            InitializeComponent();

            // The message only raises a property change on SubscribeVisible, and
            // Handle_PropertyChanged turns that into a reload, so both update paths end in
            // ReloadMenu.
            MessagingService.Subscribe(MessageType.SubscriptionChanged, this, () => viewModel.NotifyPropertyChanged(nameof(MenuViewModel.SubscribeVisible)));
            viewModel.PropertyChanged += Handle_PropertyChanged;
            DataClient.Instance.Pools.CollectionChanged += Pools_CollectionChanged;
        }

        void Handle_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MenuViewModel.SubscribeVisible))
            {
                // Reload the menu contents to update the list
                viewModel.ReloadMenu();
            }
        }

        private void Pools_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Reload the menu contents to update the list
            viewModel.ReloadMenu();
        }

        public void UpdateSafeAreaInsets(SafeArea safeArea)
        {
            // Each safe-area inset becomes the matching side of the grid padding.
            menuGrid.Padding = new Thickness(safeArea.Left, safeArea.Top, safeArea.Right, safeArea.Bottom);
        }

        async void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MenuViewModel.OtherMenuItem;
            // Clearing the selection lets the same row be tapped again, because ItemSelected fires
            // only when the selection changes.
            listMenu.SelectedItem = null;

            // A pool item that is already current falls to the else branch and runs its command if
            // it has one. A null item does nothing, but the drawer is still hidden.
            if (item?.Pool != null && DataClient.Instance?.CurrentPool != item.Pool)
            {
                // Switch to another pool
                await App.Instance.SwitchPool(item.Pool, false);
            }
            else 
            {
                // There is a command to execute
                var command = item?.Command;
                if (command != null && command.CanExecute(null))
                    command.Execute(null);
            }
            App.Instance.HideDrawer();
        }
        

        /// <summary>
        /// The messaging subscription and the shared Pools handler are released; the view model
        /// handler stays attached.
        /// </summary>
        public void Dispose()
        {
            MessagingService.Unsubscribe(MessageType.SubscriptionChanged, this);
            DataClient.Instance.Pools.CollectionChanged -= Pools_CollectionChanged;
        }
    }
}
