using System;
using System.Windows.Input;

namespace CydeBex
{
    /// <summary>
    /// Tester settings (SettingsPage). The backend override is read by App.API_SER, so it takes
    /// effect for clients made after it is saved and for the shared DataClient at the next start.
    /// </summary>
    public class SettingsViewModel : BaseViewModel
    {
        private ICommand resetSubscriptionCommand;
        private ICommand resetHideTipsCommand;
        private ICommand subscribeCommand;
        private ICommand subscribeBackendCommand;

        public string BackendServerUrl
        {
            get => AppSettings.Instance.ServerUrl;
            set
            {
                AppSettings.Instance.ServerUrl = value;
                // Each set writes the override to storage at once; the getter always reads the
                // live AppSettings value.
                AppSettings.Save(AppSettings.Instance);
            }
        }

        /// <summary>
        /// With a null ExpiryDate the interpolation yields an empty date, so the text reads
        /// "Subscribed until " with nothing after it.
        /// </summary>
        public string SubscriptionStatus => SubscriptionHelper.IsSubscribed
            ? $"Subscribed until {SubscriptionHelper.ExpiryDate?.ToLocalTime():d}"
            : "Not Subscribed";

        public string AccountId => AppSettings.Instance.AuthUserId;

        /// <summary>
        /// UpdateSubscription(-1) clears the subscription on the backend and here.
        /// </summary>
        public ICommand ResetSubscriptionCommand
        {
            get
            {
                // Built once on first read; later reads return the same command to every binding.
                if (resetSubscriptionCommand == null)
                {
                    resetSubscriptionCommand = new AsyncCommand(async () =>
                    {
                        try
                        {
                            await DataClient.Instance.UpdateSubscription(-1);
                        }
                        catch (Exception ex)
                        {
                            // The error is logged and shown as a dialog, not rethrown, so the
                            // steps below still run.
                            EventService.Log(ex, true);
                            await DialogService.DisplayGenericNetworkErrorDialog();
                        }

                        // Sent even after a failure, so listeners and the status label re-read
                        // whatever subscription state is left.
                        MessagingService.Send(MessageType.SubscriptionChanged, this);
                        NotifyPropertyChanged(nameof(SubscriptionStatus));
                    });
                }

                return resetSubscriptionCommand;
            }
        }

        public ICommand ResetHideTipsCommand
        {
            get
            {
                if (resetHideTipsCommand == null)
                {
                    resetHideTipsCommand = new AsyncCommand(async () =>
                    {
                        // All three tip flags are cleared together and then saved once, and the
                        // save is awaited.
                        AppSettings.Instance.HideTips = false;
                        AppSettings.Instance.HideSubscribeTip1 = false;
                        AppSettings.Instance.HideSubscribeTip2 = false;
                        await AppSettings.Save(AppSettings.Instance);
                    });
                }

                return resetHideTipsCommand;
            }
        }

        /// <summary>
        /// A purchase through the store, as the subscribe page makes it.
        /// </summary>
        public ICommand SubscribeCommand
        {
            get
            {
                if (subscribeCommand == null)
                {
                    subscribeCommand = new AsyncCommand(async () =>
                    {
                        // Unlike the backend commands, nothing is caught here and no
                        // SubscriptionChanged message is sent; only the status label is refreshed.
                        await SubscriptionHelper.Service.Subscribe();
                        NotifyPropertyChanged(nameof(SubscriptionStatus));
                    });
                }

                return subscribeCommand;
            }
        }

        /// <summary>
        /// Reads the subscription the backend holds for this account; nothing is granted here.
        /// </summary>
        public ICommand SubscribeBackendCommand
        {
            get
            {
                if (subscribeBackendCommand == null)
                {
                    subscribeBackendCommand = new AsyncCommand(async () =>
                    {
                        try
                        {
                            // Failures take the same log-and-dialog path as the reset command, and
                            // the message below is sent either way.
                            await DataClient.Instance.SyncUser();
                        }
                        catch (Exception ex)
                        {
                            EventService.Log(ex, true);
                            await DialogService.DisplayGenericNetworkErrorDialog();
                        }

                        MessagingService.Send(MessageType.SubscriptionChanged, this);
                        NotifyPropertyChanged(nameof(SubscriptionStatus));
                    });
                }

                return subscribeBackendCommand;
            }
        }
    }
}
