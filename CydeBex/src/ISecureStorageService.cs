/*
 * Contract for asynchronously reading and writing string data by key in secure storage.
 */
using System.Threading.Tasks;

namespace CydeBex
{
    public interface ISecureStorageService
    {
        Task<string> PlatformGetAsync(string key);
        Task PlatformSetAsync(string key, string data);
    }
}
