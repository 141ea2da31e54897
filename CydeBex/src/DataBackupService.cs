using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace CydeBex
{
    /// <summary>
    /// Full backups: GenerateAsync exports every pool and log as a V2 backup file; LoadAsync reads
    /// a chosen backup file's text for BackupLoader and the backend's backup import.
    /// </summary>
    public static class DataBackupService
    {
        public static async Task GenerateAsync()
        {
            var backup = await DataClient.Instance.BackupAsync();
            var json = JsonConvert.SerializeObject(backup);

            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                var exportService = DependencyService.Get<IExportFileService>();
                await exportService.ExportAsync(stream, "PoolMath-Backup.json", "Pool Math Backup " + DateTime.Now.ToString("yyyy-MM-dd"), "application/json");
            }

            EventService.Track(EventService.EventType.ExportBackup);
        }

        public static async Task<string> LoadAsync(Stream stream)
        {
            using (var reader = new StreamReader(stream))
            {
                return await reader.ReadToEndAsync();
            }
        }
    }
}
