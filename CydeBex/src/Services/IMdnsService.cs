/*
 * mDNS contract with an InitAsync step and resolution of the first result for a protocol.
 */
using System.Threading.Tasks;

namespace CydeBex.Services
{
    public interface IMdnsService
    {
        Task InitAsync();
        Task<string> ResolveFirstAsync(string protocol);
    }
}
