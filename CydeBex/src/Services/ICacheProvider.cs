/*
 * Async key-value cache contract that stores strings or reference-type objects with an optional
 * expiry and ETag, and can clear every entry.
 */
using System;
using System.Threading.Tasks;

namespace CydeBex.Services
{
    public interface ICacheProvider
    {
        Task<string> GetAsync(string key);
        Task<T> GetAsync<T>(string key) where T : class;
        /// <summary>
        /// Returns a CacheItem wrapper instead of the bare value, for callers that need the stored
        /// entry itself.
        /// </summary>
        Task<CacheItem<T>> GetCacheItemAsync<T>(string key) where T : class;
        Task PutAsync(string key, string value, TimeSpan? expiresIn = null, string eTag = null);
        Task PutAsync<T>(string key, T value, TimeSpan? expiresIn = null, string eTag = null) where T : class;
        Task RemoveAllAsync();
    }
}
