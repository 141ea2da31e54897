/*
 * Writes a stream to a named file in the app cache, replacing any earlier file with that name,
 * then opens the system share sheet for it.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Dependency(typeof(CydeBex.DefaultExportFileService))]
namespace CydeBex
{
    public class DefaultExportFileService : IExportFileService
    {
        public async Task ExportAsync(Stream data, string filename = "PoolMath-TestLogs-Export.csv", string title = "Export", string mimeType = "text/csv")
        {
            string tmpFile = Path.Combine(FileSystem.CacheDirectory, filename);

            using (var f = File.Create(tmpFile))
            {
                // Copying starts at the stream's current position. The using block closes the file
                // before sharing, so the shared file is complete.
                await data.CopyToAsync(f);
            }

            await Xamarin.Essentials.Share.RequestAsync(new ShareFileRequest(title, new ShareFile(tmpFile, mimeType)));
        }
    }
}
