/*
 * Implements IMdnsService without any discovery: InitAsync completes at once and ResolveFirstAsync
 * returns null for every protocol.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace CydeBex.Services
{
    public class DefaultMdnsService : IMdnsService
    {
        public Task InitAsync()
        {
            return Task.CompletedTask;
        }

        public Task<string?> ResolveFirstAsync(string protocol)
        {
            return Task.FromResult<string?>(null);
        }
    }
}
