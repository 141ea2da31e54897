/*
 * Contract for exporting a data stream; when arguments are omitted, it uses a CSV test-log file
 * name, an Export title and the text/csv MIME type.
 */
using System.IO;
using System.Threading.Tasks;

namespace CydeBex
{
    public interface IExportFileService
    {
        Task ExportAsync(Stream data, string filename = "PoolMath-TestLogs-Export.csv", string title = "Export", string mimeType = "text/csv");
    }
}
