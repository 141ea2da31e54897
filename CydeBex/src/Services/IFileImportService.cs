/*
 * Contract that returns a stream for an imported backup file or CSV file.
 */
using System.IO;
using System.Threading.Tasks;

namespace CydeBex.Services
{
    public interface IFileImportService
    {
        Task<Stream> ImportBackup();
        Task<Stream> ImportCsv();
    }
}
