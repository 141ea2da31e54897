/*
 * Loads a backup file in the background and shows how many pools or configurations and how many
 * logs it holds. ImportCommand then passes the stored json to DataClient, syncs pools, timeline
 * and deletes in that order, and closes the page. CancelCommand just closes the page.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using PoolMath.Data;

namespace CydeBex
{
    public class ImportBackupViewModel : BaseViewModel
    {
        public ImportBackupViewModel(Stream filestream)
        {
            // Construction starts the parse at once; the view model is usable before it finishes.
            BeginImport(filestream);
        }
        
        private string logsCount = String.Empty;
        public string LogsCount
        {
            get => logsCount;
            set
            {
                logsCount = value;
                NotifyPropertyChanged("LogsCount");
            }
        }

        private string configCount = String.Empty;
        public string ConfigCount
        {
            get => configCount;
            set
            {
                configCount = value;
                NotifyPropertyChanged("ConfigCount");
            }
        }


        /// <summary>
        /// Parsing runs off the UI thread and is not awaited, so the counts stay empty until it
        /// finishes; a failure only shows an alert and stores no json.
        /// </summary>
        public void BeginImport(Stream filestream)
        {
            _ = Task.Run(async () =>
            {
                try
                {
                    var json = await DataBackupService.LoadAsync(filestream);
                    // Anything not identified as V1 is parsed as V2.
                    var version = PoolMath.Data.BackupLoader.DetermineVersion(json);

                    if (version == BackupVersion.V1)
                    {
                        v1 = PoolMath.Data.BackupLoader.ParseV1(json);
                        // These setters run on the worker thread, so change notifications come
                        // from off the UI thread.
                        ConfigCount = v1.Configurations.Count.ToString();
                        LogsCount = v1.TestLogs.Count.ToString();
                    }
                    else
                    {
                        v2 = PoolMath.Data.BackupLoader.ParseV2(json);
                        ConfigCount = v2.Pools.Count.ToString();
                        LogsCount = v2.Logs.Count.ToString();
                    }

                    // Kept for ImportCommand only once it parsed, so a file in an unrecognized
                    // format is never sent.
                    this.json = json;
                }
                catch (Exception e)
                {
                    EventService.Log(e, true);
                    EventService.LogException(e, true);
                    await DialogService.DisplayAlert("Import Failed", "Import file was in an unrecognized format", "OK");
                }
            });
        }
        
        /// <summary>
        /// Only one of v1 and v2 is filled, depending on the detected version.
        /// </summary>
        DataBackup v1;
        
        BackupV2 v2;
        
        string json;
        
        private ICommand cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                return cancelCommand ?? (cancelCommand = new AsyncCommand(async () =>
                {
                   // Closes the page with animation and imports nothing.
                   await App.Instance.Navigation.PopAsync(true);
                }));
            }
        }

        
        private ICommand importCommand;
        public ICommand ImportCommand
        {
            get
            {
                return importCommand ?? (importCommand = new AsyncCommand(async () =>
                {
                    
                        // The HUD covers the whole import and sync and is removed in finally, even
                        // on failure.
                        HudService.ShowHud("Importing...");
                        
                        try
                        {
                            await DataClient.Instance.ImportBackupAsync(json);
                            
                            // The syncs run one after another and only after the import succeeded;
                            // any failure skips the rest and shows the failure alert.
                            await DataClient.Instance.SyncPools();
                            await DataClient.Instance.SyncTimeline();
                            await DataClient.Instance.SyncDeletes();
                            
                            await DialogService.DisplayAlert("Import Complete!", "Your test log data has been imported!", "OK");
                        }
                        catch (Exception e)
                        {
                            EventService.Log(e, true);
                            EventService.LogException(e, true);
                            await DialogService.DisplayAlert("Import Failed!", "Something went wrong, please try again!", "OK");
                        }
                        finally
                        {
                            HudService.Dismiss();
                        }

                        // The page closes whether the import succeeded or failed.
                        await App.Instance.Navigation.PopAsync(true);
                }));
            }
        }
    }
}
