/*
 * Backs the timeline of test logs for the current pool, reading the pool and the log collection
 * from DataClient.Instance on each access. The constructor subscribes to that collection's
 * CollectionChanged so ShowEmpty and ShowList follow logs as they come and go. Dispose removes the
 * handler, and until then the shared collection keeps this instance reachable. Commands are built
 * on first read and cached; they add, delete, refresh and share logs and open the pool settings.
 * Visibility follows subscription: non-subscribers get the upgrade view, subscribers get either
 * the list or the empty state.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using PoolMath;
using PoolMath.Data;
using CydeBex;

namespace CydeBex
{
    public class TimelineViewModel : BaseViewModel, IDisposable
    {
        #region Constructor

        public TimelineViewModel()
        {
            DataClient.Instance.Logs.CollectionChanged += LogsCollectionChanged_Handler;
        }

        /// <summary>
        /// Only the visibility flags are raised here; the list binds to Logs, which raises its own
        /// collection changes.
        /// </summary>
        private void LogsCollectionChanged_Handler(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertiesChanged("ShowEmpty", "ShowList");
        }

        #endregion

        #region Bind Properties

        public bool UseFAB { get; } = false;

        public Pool Pool => DataClient.Instance.CurrentPool;

        public ObservableRangeCollection<Log> Logs => DataClient.Instance.Logs;

        /// <summary>
        /// Each flag is false when there is no current pool, so optional values stay hidden until a
        /// pool is loaded.
        /// </summary>
        public bool ShowCSI => Pool?.TrackCSI == true;
        public bool ShowSalt => Pool?.TrackSalt == true;
        public bool ShowBorates => Pool?.TrackBorates == true;
        public bool ShowWaterTemp => Pool?.TrackWaterTemp == true;
        public bool ShowCombinedChlorine => Pool?.TrackCombinedChlorine == true;

        public INavigation Navigation { get; private set; }

        ICommand newTestLogCommand;
        public ICommand NewTestLogCommand
        {
            get
            {
                if (newTestLogCommand == null)
                {
                    newTestLogCommand = new AsyncCommand(async () =>
                    {
                        await AddNewLog();
                    });
                }

                return newTestLogCommand;
            }
        }

        ICommand subscribeCommand;
        public ICommand SubscribeCommand
        {
            get
            {
                if (subscribeCommand == null)
                {
                    subscribeCommand = new AsyncCommand(async () =>
                    {
                        SubscribePage page = new SubscribePage();

                        await App.Instance.NavigateTo(page);
                    });
                }

                return subscribeCommand;
            }
        }

        private ICommand deleteCommand;
        public ICommand DeleteCommand
        {
            get
            {
                if (deleteCommand == null)
                {
                    deleteCommand = new AsyncCommand(async (object p) =>
                    {
                        // A parameter that is not a Log is ignored, with no prompt shown.
                        if (p is Log log)
                        {
                            var confirm = await DialogService.DisplayAlert("Confirm Delete", "Are you sure you want to delete this Test Log? This can't be undone!", "Delete", "Cancel");

                            // Nothing happens when the user cancels.
                            if (confirm == true)
                            {
                                try
                                {
                                    await DataClient.Instance.DeleteLog(log);
                                }
                                catch (Exception e)
                                {
                                    // A failed delete is logged and reported with the generic
                                    // network dialog rather than thrown out of the command.
                                    EventService.Log(e);
                                    await DialogService.DisplayGenericNetworkErrorDialog();
                                }

                                // Runs after the delete attempt whether it succeeded or failed, so
                                // suggested targets are recomputed from the logs as they now
                                // stand.
                                DataClient.Instance.CurrentPool.UpdateSuggestedTargets(true);
                            }
                        }
                    });
                }

                return deleteCommand;
            }
        }

        private ICommand poolConfigCommand;
        public ICommand PoolConfigCommand
        {
            get
            {
                if (poolConfigCommand == null)
                {
                    poolConfigCommand = new AsyncCommand(async () =>
                    {
                        // With no pool, or a pool whose Id is empty, the command returns without
                        // opening the pool page.
                        if (string.IsNullOrEmpty(Pool?.Id))
                        {
                            return;
                        }

                        PoolPage page = new PoolPage(false);
                        await App.Instance.NavigateToModal(page);
                    });
                }

                return poolConfigCommand;
            }
        }

        private ICommand shareCommand;
        public ICommand ShareCommand
        {
            get
            {
                if (shareCommand == null)
                {
                    shareCommand = new AsyncCommand(async (object p) =>
                    {
                        // Shares the current pool through SharePoolHelper.
                        await SharePoolHelper.SharePool(Pool, 7);
                    });
                }

                return shareCommand;
            }
        }

        ICommand refreshCommand;
        public ICommand RefreshCommand
        {
            get
            {
                if (refreshCommand == null)
                {
                    refreshCommand = new AsyncCommand(async () =>
                    {
                        // Refreshing raises a property change, so bound views can show progress
                        // while the sync runs.
                        Refreshing = true;

                        try
                        {
                            // The timeline sync runs before the delete sync, and an exception from
                            // the first skips the second. Either failure is logged and shown as a
                            // network error.
                            await DataClient.Instance.SyncTimeline(false);
                            await DataClient.Instance.SyncDeletes();
                        }
                        catch (Exception e)
                        {
                            EventService.LogException(e);
                            await DialogService.DisplayGenericNetworkErrorDialog();
                        }
                        finally
                        {
                            // Reset in finally so the indicator clears after success and failure
                            // alike.
                            Refreshing = false;
                        }
                    });
                }

                return refreshCommand;
            }
        }

        ICommand loadMoreCommand;
        public ICommand LoadMoreCommand
        {
            get
            {
                if (loadMoreCommand == null)
                {
                    loadMoreCommand = new AsyncCommand(async () =>
                    {
                        LoadingMore = true;

                        try
                        {
                        }
                        finally
                        {
                            LoadingMore = false;
                        }
                    });
                }

                return loadMoreCommand;
            }
        }

        bool loadingMore;
        public bool LoadingMore
        {
            get => loadingMore;
            // Raises a change on every assignment, even when the value does not change; Refreshing
            // below does the same.
            set
            {
                loadingMore = value;
                NotifyPropertyChanged("LoadingMore");
            }
        }

        bool refreshing;
        public bool Refreshing
        {
            get => refreshing;
            set
            {
                refreshing = value;
                NotifyPropertyChanged("Refreshing");
            }
        }

        public bool IsPro => SubscriptionHelper.IsSubscribed;
        public bool ShowUpgrade => !IsPro;

        /// <summary>
        /// Together with ShowEmpty this gives three exclusive states. A non-subscriber sees only
        /// the upgrade view, a subscriber with no logs sees the empty view, and a subscriber with
        /// logs sees the list.
        /// </summary>
        public bool ShowList => IsPro && !ShowEmpty;
        public bool ShowEmpty
        {
            get
            {
                // Non-subscribers never see the empty view, even when there are no logs.
                if (ShowUpgrade)
                {
                    return false;
                }

                try
                {
                    // A missing client or collection counts as empty, the same as a collection
                    // with no items.
                    if (DataClient.Instance?.Logs?.Any() != true)
                    {
                        return true;
                    }
                }
                catch
                {
                }

                // Reached when logs exist, or when the check above throws, because the catch
                // swallows the exception and hides the empty view.
                return false;
            }
        }

        #endregion
        
        #region IDisposable Support

        public void Dispose()
        {
            // Must run before the view model is dropped, or the shared collection keeps calling
            // the handler on this instance.
            DataClient.Instance.Logs.CollectionChanged -= LogsCollectionChanged_Handler;
        }

        #endregion

        #region Subscribe Tip

        /// <summary>
        /// Keyed on its own flag, separate from HideSubscribeTip1, so hiding one tip leaves the
        /// other in place.
        /// </summary>
        public bool ShowSubscribeTip2 => IsPro == false && AppSettings.Instance?.HideSubscribeTip2 != true;

        private ICommand hideSubscribeTip2Command;
        public ICommand HideSubscribeTip2Command
        {
            get
            {
                if (hideSubscribeTip2Command == null)
                {
                    hideSubscribeTip2Command = new AsyncCommand(async () =>
                    {
                        // The flag is set and saved before the change is raised, so the binding
                        // reads the new value.
                        AppSettings.Instance.HideSubscribeTip2 = true;
                        await AppSettings.Save(AppSettings.Instance);

                        NotifyPropertyChanged("ShowSubscribeTip2");
                    });
                }

                return hideSubscribeTip2Command;
            }
        }

        #endregion

        #region New Log Command

        private ICommand newLogCommand;
        public ICommand NewLogCommand
        {
            get
            {
                if (newLogCommand == null)
                {
                    // Accepts a command parameter but ignores it, and does the same work as
                    // NewTestLogCommand.
                    newLogCommand = new AsyncCommand(async (object p) =>
                    {
                        await AddNewLog();
                    });
                }

                return newLogCommand;
            }
        }
        #endregion
    }
}
