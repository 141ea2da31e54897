/*
 * Backs the backup screen: it shows the pool count, runs a backup behind a progress HUD, opens
 * import pages for a CSV or backup file picked through the import service, and exports the current
 * pool's logs as CSV. The export fetches logs through DataClient, writes a header and one row per
 * test, maintenance or note log to a temporary file, then hands a read stream of that file to the
 * platform export service. ShowExport ties the export option to the subscription state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using PoolMath;
using Xamarin.Forms;
using CydeBex.Services;

namespace CydeBex.ViewModels
{
    public class BackupViewModel : BaseViewModel
    {
        public BackupViewModel(INavigation navigation)
        {
            Navigation = navigation;
        }

        public INavigation Navigation { get; set; }

        /// <summary>
        /// Evaluated on every read, so it reflects the subscription state at that moment.
        /// </summary>
        public bool ShowExport => SubscriptionHelper.IsSubscribed;
        
        /// <summary>
        /// Shows "0" when DataClient or its Pools is null.
        /// </summary>
        public string PoolCount => (DataClient.Instance?.Pools?.Count ?? 0).ToString();
        
        /// <summary>
        /// Each read of this and the two import command properties builds a new AsyncCommand,
        /// unlike ExportCommand, which is cached.
        /// </summary>
        public ICommand BackupCommand => new AsyncCommand(async () =>
        {
            HudService.ShowHud("Generating Backup...");

            try
            {
                await DataBackupService.GenerateAsync();
            }
            finally
            {
                // Runs even when GenerateAsync throws, so the HUD never stays up; the exception
                // still propagates.
                HudService.Dismiss();
            }
        });
        
        public ICommand ImportCsvCommand => new AsyncCommand(async () =>
        {
            var fileImportService = DependencyService.Get<IFileImportService>();
            var file = await fileImportService.ImportCsv();

            // When the import service returns null, no page is pushed.
            if (file != null)
            {
                var importFilePage = new ImportFilePage(file);
                await Navigation.PushAsync(importFilePage);
            }
        });

        public ICommand ImportBackupCommand => new AsyncCommand(async () =>
        {
            var fileImportService = DependencyService.Get<IFileImportService>();
            var file = await fileImportService.ImportBackup();

            if (file != null)
            {
                var importBackupPage = new ImportBackupPage(file);
                await Navigation.PushAsync(importBackupPage);
            }
        });

        ICommand exportCommand;

        /// <summary>
        /// Built on first read and reused through exportCommand afterwards.
        /// </summary>
        public ICommand ExportCommand => exportCommand ??= new AsyncCommand(async () => {
            // The empty-id fallback is never used for a missing pool, because the null check below
            // returns before any HUD appears.
            var poolId = DataClient.Instance?.CurrentPool?.Id ?? "";
            var pool = DataClient.Instance?.CurrentPool;
            if (pool == null) return;
            HudService.ShowHud(LocalizedStrings.Instance.Exporting);

            var exportService = DependencyService.Get<IExportFileService>();
            // GetTempFileName creates an empty file and returns its path; an empty result
            // dismisses the HUD and ends the export.
            var filename = System.IO.Path.GetTempFileName();
            if (string.IsNullOrEmpty(filename))
            {
                HudService.Dismiss();
                return;
            }
            
            IEnumerable<PoolMath.Data.Log> logsResult;
            // On a fetch failure the temp file is deleted, a network error dialog is shown and the
            // HUD dismissed before returning, so nothing is exported.
            try
            {
                logsResult = await DataClient.Instance.ExportLogs(poolId);
            }
            catch (Exception error)
            {
                EventService.Log(error, true);
                System.IO.File.Delete(filename);
                
                await DialogService.DisplayGenericNetworkErrorDialog();
                
                HudService.Dismiss();
                return;
            }
            
            // The pool's tracking flags configure the exporter, and that one exporter produces
            // both the header and every row.
            var exporter = new CsvExporter(
                    pool.TrackCombinedChlorine,
                    pool.TrackSalt,
                    pool.TrackBorates,
                    pool.TrackWaterTemp,
                    pool.TrackPressure,
                    pool.TrackFlowRate,
                    pool.TrackSWGCellPercent,
                    pool.TrackCSI,
                    pool.TrackBackwashed,
                    pool.TrackCleanedFilter,
                    pool.TrackBrushed,
                    pool.TrackVacuumed
                );
            
            // File.Create truncates the empty temp file created above.
            using var fs = System.IO.File.Create(filename);
            using (var sw = new StreamWriter(fs))
            {
                await sw.WriteLineAsync(exporter.GetHeader());

                // Rows are written newest LogTimestamp first, each timestamp converted to local
                // time.
                foreach (var l in logsResult.OrderByDescending(li => li.LogTimestamp))
                {
                    // Only test, maintenance and note logs produce a row; any other log type
                    // leaves export null and is skipped.
                    TestLogImport? export = null;
                    if (l is PoolMath.Data.TestLog tl)
                    {
                        export = new TestLogImport()
                        {
                            Type = "Test",
                            TotalAlkalinity = tl.TotalAlkalinity,
                            Borates = tl.Borates,
                            CSI = tl.CSI,
                            Cya = tl.Cya,
                            CalciumHardness = tl.CalciumHardness,
                            CombinedChlorine = tl.CombinedChlorine,
                            FreeChlorine = tl.FreeChlorine,
                            Ph = tl.Ph,
                            Salt = tl.Salt,
                            Timestamp = tl.LogTimestamp.ToLocalTime(),
                            WaterTemp = tl.WaterTemp
                        };
                    }
                    else if (l is PoolMath.Data.MaintenanceLog ml)
                    {
                        export = new TestLogImport()
                        {
                            Type = "Maintenance",
                            Brushed = ml.Brushed,
                            Backwashed = ml.Backwashed,
                            CleanedFilter = ml.CleanedFilter,
                            SWGCellPercent = ml.SWGCellPercent,
                            Pressure = ml.Pressure,
                            PumpRunTime = ml.PumpRunTime,
                            FlowRate = ml.FlowRate,
                            Timestamp = ml.LogTimestamp.ToLocalTime(),
                            Vacuumed = ml.Vacuumed
                        };
                    }
                    else if (l is PoolMath.Data.NoteLog nl)
                    {
                        // Note rows set no Type, unlike test and maintenance rows.
                        export = new TestLogImport()
                        {
                            Notes = nl.Notes,
                            Timestamp = nl.LogTimestamp.ToLocalTime()
                        };
                    }

                    if (export != null)
                    {
                        await sw.WriteLineAsync(exporter.GetLine(export));
                        // Each row is flushed as soon as it is written.
                        await sw.FlushAsync();
                    }
                }

                await fs.FlushAsync();
            }

            // The file is reopened only after the writer's block has flushed the buffered rows, and
            // is deleted when this stream closes.
            using var exportStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.DeleteOnClose);

            // The title joins the pool name with today's local date in year-month-day form, while
            // the file name offered stays fixed.
            await exportService.ExportAsync(exportStream, "PoolMath-TestLogs-Export.csv", pool.Name + " Test Logs " + DateTime.Now.ToString("yyyy-MM-dd"), "text/csv");

            HudService.Dismiss();
        });
    }
}
