/*
 * Parses a CSV file of pool readings in the background, shows how many rows parsed and failed, and
 * on command turns the parsed rows into logs for a pool the user picks. The constructor starts the
 * parse right away. The parse result lands in Results, whose setter raises change notifications
 * for every count and validity property derived from it. ImportCommand builds maintenance, note
 * and test logs from each parsed row, sends them to the data client in one batch, reports the
 * outcome in an alert and closes the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PoolMath;
using PoolMath.Data;

namespace CydeBex
{
    public class ImportFileViewModel : BaseViewModel
    {
        public ImportFileViewModel(System.IO.Stream filestream)
        {
            BeginImport(filestream);
        }

        /// <summary>
        /// Returns the data client's own pool collection rather than a copy, so the picker shows
        /// the same pools as the rest of the app.
        /// </summary>
        public ObservableRangeCollection<Pool> Pools => DataClient.Instance.Pools;

        /// <summary>
        /// Raises no change notification; ImportCommand reads it only at the moment the command
        /// runs.
        /// </summary>
        public Pool SelectedPool { get; set; }

        /// <summary>
        /// Runs in the background; until it completes Results is null, so Ok and Errors read 0 and
        /// ImportCommand has nothing to import.
        /// </summary>
        public void BeginImport(System.IO.Stream filestream)
        {
            // The importer is created on the calling thread, but the stream is read only inside
            // the background task after the constructor has returned.
            var importer = new PoolMath.CsvImporter();
            
            _ = Task.Run(async () =>
            {
                try
                {
                    // The field mappings are turned into an array for the call, and the importer
                    // reads the stream with them.
                    var results = await importer.Import(TestLogImport.FIELD_MAPPINGS.ToArray(), filestream);

                    // True only when at least one row parsed; a file with only failed rows stays
                    // invalid.
                    this.ValidImport = results?.Parsed?.Count > 0;
                    this.Results = results;
                }
                catch (Exception e)
                {
                    // After a failure Results stays null and ValidImport stays false, so the
                    // counts read 0 and InvalidImport reads true.
                    EventService.LogException(e, true);
                    await DialogService.DisplayAlert("Import Failed", "Import file was in an unrecognized format", "OK");
                }
            });
        }
        
        private TestLogImportResults results;
        public TestLogImportResults Results
        {
            get => results;
            set
            {
                results = value;
                // ValidImport has no notifier of its own, so it is raised here; it is set just
                // before this, so the view reads the new value.
                NotifyPropertiesChanged("Ok", "Errors", "Lines", "ValidImport", "InvalidImport", "HasErrors", "Results");
            }
        }

        public int Ok => Results?.Parsed?.Count ?? 0;
        public int Errors => Results?.Failed?.Count ?? 0;

        public int Lines => Ok + Errors;

        public bool HasErrors => Errors > 0;

        public bool ValidImport { get; set; }

        /// <summary>
        /// False only after a parse that produced at least one good row.
        /// </summary>
        public bool InvalidImport => !this.ValidImport;
        
        private ICommand cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                // Only pops the page; nothing here cancels a parse that is still running.
                return cancelCommand ?? (cancelCommand = new AsyncCommand(async () =>
                {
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
                    // A missing pool, or a pool whose id is null or empty, shows the Choose a Pool
                    // alert instead, and the page stays open.
                    if (!string.IsNullOrEmpty(SelectedPool?.Id))
                    {
                        var logs = new List<Log>();
                        
                        HudService.ShowHud(LocalizedStrings.Instance.Importing);
                        
                        // Read once, so every log in the batch carries the same pool id even if
                        // the selection changes while the import runs.
                        var poolId = SelectedPool?.Id;
                        
                        try
                        {
                            // Each row can yield up to three logs, added in the order maintenance,
                            // note, test, and all of them carry the row's timestamp; for example,
                            // a row with Brushed set, some notes and a pH of 7.4 adds three logs.
                            foreach (var item in Results.Parsed)
                            {
                                // A row becomes a maintenance log when any of these is present.
                                if (item.Vacuumed || item.Backwashed || item.Brushed || item.CleanedFilter || item.FlowRate.HasValue || item.Pressure.HasValue || item.PumpRunTime.HasValue || item.SWGCellPercent.HasValue)
                                {
                                    // Flags are copied as they are, so a row that sets only a
                                    // reading such as pump run time still gets false for each
                                    // cleaning flag.
                                    var log = new MaintenanceLog()
                                    {
                                        PoolId = poolId,
                                        LogTimestamp = item.Timestamp,
                                        Backwashed = item.Backwashed,
                                        Brushed = item.Brushed,
                                        CleanedFilter = item.CleanedFilter,
                                        Vacuumed = item.Vacuumed,
                                        FlowRate = item.FlowRate,
                                        Pressure = item.Pressure,
                                        PumpRunTime = item.PumpRunTime,
                                        SWGCellPercent = item.SWGCellPercent
                                    };

                                    logs.Add(log);
                                }
                                
                                // A note log takes the row's pool, time and text.
                                if (!string.IsNullOrEmpty(item.Notes))
                                {
                                    var notelog = new NoteLog()
                                    {
                                        LogTimestamp = item.Timestamp,
                                        PoolId = poolId,
                                        Notes = item.Notes,
                                    };
                                    
                                    logs.Add(notelog);
                                }

                                // Rows with no water readings produce no test log, but any
                                // maintenance or note logs already added for them are still
                                // imported.
                                if (!item.Borates.HasValue &&
                                    !item.CalciumHardness.HasValue &&
                                    !item.CombinedChlorine.HasValue &&
                                    !item.CSI.HasValue &&
                                    !item.Cya.HasValue &&
                                    !item.FreeChlorine.HasValue &&
                                    !item.Ph.HasValue &&
                                    !item.Salt.HasValue &&
                                    !item.TotalAlkalinity.HasValue &&
                                    !item.WaterTemp.HasValue
                                )
                                {
                                    continue;
                                }
                                
                                // Carries only the water readings; pump, pressure, flow and
                                // cleaning data from the same row go to the maintenance log above.
                                var tlog = new TestLog()
                                {
                                    PoolId = poolId,
                                    LogTimestamp = item.Timestamp,
                                    Borates = item.Borates,
                                    CalciumHardness = item.CalciumHardness,
                                    CombinedChlorine = item.CombinedChlorine,
                                    CSI = item.CSI,
                                    Cya = item.Cya,
                                    FreeChlorine = item.FreeChlorine,
                                    Ph = item.Ph,
                                    Salt = item.Salt,
                                    TotalAlkalinity = item.TotalAlkalinity,
                                    WaterTemp = item.WaterTemp
                                };

                                logs.Add(tlog);
                            }
                            
                            // All logs for the file go through one call after the whole loop, so
                            // an exception in the loop imports nothing.
                            await DataClient.Instance.ImportLogs(logs);
                            
                            await DialogService.DisplayAlert("Import Complete!", "Your test log data has been imported!  You may need to refresh your Logs view to see the imported items...", "OK");
                        }
                        catch (Exception e)
                        {
                            EventService.LogException(e, true);
                            await DialogService.DisplayAlert("Import Failed!", "Something went wrong, please try again!", "OK");
                        }
                        finally
                        {
                            // The HUD is dismissed whether the import succeeded or failed, and
                            // only after the alert has been awaited.
                            HudService.Dismiss();
                        }

                        // Closes the page after either outcome, but only once a pool was chosen.
                        await App.Instance.Navigation.PopAsync(true);
                    }
                    else
                    {
                        await DialogService.DisplayAlert("Choose a Pool", "Please choose a pool to import your test logs into!", "OK");
                    }
                    
                    
                }));
            }
        }
    }
}
