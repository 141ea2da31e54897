/*
 * Shows a timeline of pool logs and opens a detail page for whichever log the user picks. The
 * constructor builds a view model as the binding context, removes one toolbar item on most
 * platforms and subscribes to four messages whose handlers re-raise property notifications.
 * Dispose undoes those subscriptions. The two selection handlers map the selected item's runtime
 * type to a matching detail page, open it modally and then clear the selection.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PoolMath.Data;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex
{
    public partial class TimelinePage : ContentPage, IDisposable
    {
        /// <summary>
        /// Created once in the constructor; every message handler below notifies through this same
        /// instance.
        /// </summary>
        private TimelineViewModel viewModel;

        public TimelinePage()
        {
            EventService.OpenPage<TimelinePage>();

            viewModel = new TimelineViewModel();
            BindingContext = viewModel;

            // BindingContext is set before InitializeComponent so bindings set while building the
            // page resolve against this view model as soon as they are created.
            this.InitializeComponent();
            timelinePage = this;

            // Replaces the shell back button's action with a command that pops one page off this
            // page's Navigation stack.
            Shell.SetBackButtonBehavior(this, new BackButtonBehavior()
            {
                Command = new Command(async () => {
                    await Navigation.PopAsync(); // cannot use standard back command because that adds navigation stacks
                })
            });

            if (Device.RuntimePlatform != Device.UWP)
            {
                // Drops the first toolbar item on every platform except UWP, so that item only
                // appears on UWP; this depends on that item (New Log) being added first in
                // InitializeComponent.
                ToolbarItems.RemoveAt(0);
            }

            // A subscription change can alter four visibility flags, so each name is re-raised and
            // bound views re-read the current values. Each subscription registered here has a
            // matching Unsubscribe in Dispose.
            MessagingService.Subscribe(MessageType.SubscriptionChanged, this, () =>
            {
                viewModel.NotifyPropertyChanged(nameof(TimelineViewModel.ShowUpgrade));
                viewModel.NotifyPropertyChanged(nameof(TimelineViewModel.ShowList));
                viewModel.NotifyPropertyChanged(nameof(TimelineViewModel.ShowEmpty));
                viewModel.NotifyPropertyChanged(nameof(TimelineViewModel.ShowSubscribeTip2));
            });

            // Both a pool overview change and a pool switch only re-raise Pool, so views bound to
            // it refresh.
            MessagingService.Subscribe(MessageType.PoolOverviewChanged, this, () =>
            {
                viewModel.NotifyPropertyChanged(nameof(TimelineViewModel.Pool));
            });

            MessagingService.Subscribe(MessageType.PoolSwitch, this, () =>
            {
                viewModel.NotifyPropertyChanged(nameof(TimelineViewModel.Pool));
            });

            MessagingService.Subscribe(MessageType.AppThemeChanged, this, () =>
            {
                // The layout call is marshalled to the main thread, where Xamarin.Forms layout
                // work must run, and remeasures the page after a theme change.
                Device.InvokeOnMainThreadAsync(() =>
                {
                    InvalidateMeasure();
                });
            });

        }

        /// <summary>
        /// Removes exactly the four subscriptions made in the constructor; any new Subscribe call
        /// there needs a matching line here or its handler stays registered against this page.
        /// </summary>
        public void Dispose()
        {
            MessagingService.Unsubscribe(MessageType.AppThemeChanged, this);
            MessagingService.Unsubscribe(MessageType.SubscriptionChanged, this);
            MessagingService.Unsubscribe(MessageType.PoolOverviewChanged, this);
            MessagingService.Unsubscribe(MessageType.PoolSwitch, this);
        }

        /// <summary>
        /// Each type check runs on its own rather than as else-if, so an item matching several
        /// types gets the page of the last match. An item matching none opens nothing but still has
        /// its selection cleared.
        /// </summary>
        private async void ListLogs_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                Page viewPage = null;

                TestLog testLog = e.SelectedItem as TestLog;
                if (testLog != null)
                {
                    viewPage = new TestLogPage(testLog);
                }

                ChemicalLog chemicalLog = e.SelectedItem as ChemicalLog;
                if (chemicalLog != null)
                {
                    viewPage = new ChemicalLogPage(chemicalLog);
                }

                NoteLog noteLog = e.SelectedItem as NoteLog;
                if (noteLog != null)
                {
                    viewPage = new NoteLogPage(noteLog);
                }

                MaintenanceLog maintenanceLog = e.SelectedItem as MaintenanceLog;
                if (maintenanceLog != null)
                {
                    viewPage = new MaintenanceLogPage(maintenanceLog);
                }

                PumpScheduleChangeLog pscLog = e.SelectedItem as PumpScheduleChangeLog;
                if (pscLog != null)
                {
                    viewPage = new PumpScheduleChangeLogPage(pscLog);
                }

                CostLog costLog = e.SelectedItem as CostLog;
                if (costLog != null)
                {
                    viewPage = new CostLogPage(costLog);
                }

                if (viewPage != null)
                {
                    await App.Instance.NavigateToModal(viewPage, true);
                }

                // Setting the selection to null raises ItemSelected again with a null item, which
                // the outer check ignores. Clearing it also lets the same log be tapped twice in a
                // row.
                this.listLogs.SelectedItem = null;
            }
        }

        /// <summary>
        /// Does the same type-to-page mapping as the list handler, reading only the first item of
        /// the current selection.
        /// </summary>
        private async void CollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Waits 10 ms before doing anything, then posts the rest to the main thread so
            // navigation and selection changes run on the UI thread.
            await Task.Delay(10);

            Device.BeginInvokeOnMainThread(async () =>
            {
                // Clearing the selection at the end raises this event again with an empty
                // selection, and this check turns that call into a no-op.
                if (e.CurrentSelection != null && e.CurrentSelection.Any() == true)
                {
                    Page viewPage = null;

                    TestLog testLog = e.CurrentSelection.FirstOrDefault() as TestLog;
                    if (testLog != null)
                    {
                        viewPage = new TestLogPage(testLog);
                    }

                    ChemicalLog chemicalLog = e.CurrentSelection.FirstOrDefault() as ChemicalLog;
                    if (chemicalLog != null)
                    {
                        viewPage = new ChemicalLogPage(chemicalLog);
                    }

                    NoteLog noteLog = e.CurrentSelection.FirstOrDefault() as NoteLog;
                    if (noteLog != null)
                    {
                        viewPage = new NoteLogPage(noteLog);
                    }

                    MaintenanceLog maintenanceLog = e.CurrentSelection.FirstOrDefault() as MaintenanceLog;
                    if (maintenanceLog != null)
                    {
                        viewPage = new MaintenanceLogPage(maintenanceLog);
                    }

                    PumpScheduleChangeLog pscLog = e.CurrentSelection.FirstOrDefault() as PumpScheduleChangeLog;
                    if (pscLog != null)
                    {
                        viewPage = new PumpScheduleChangeLogPage(pscLog);
                    }

                    CostLog costLog = e.CurrentSelection.FirstOrDefault() as CostLog;
                    if (costLog != null)
                    {
                        viewPage = new CostLogPage(costLog);
                    }

                    if (viewPage != null)
                    {
                        await App.Instance.NavigateToModal(viewPage, true);
                    }

                    // Clears the selection on both the list and the sender. The cast means this
                    // handler must only be attached to a CollectionView, or it throws an
                    // InvalidCastException.
                    this.listLogs.SelectedItem = null;
                    ((CollectionView)sender).SelectedItem = null;
                }
            });
        }
    }
}
