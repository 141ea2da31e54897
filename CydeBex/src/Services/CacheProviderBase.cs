/*
 * Layers JSON serialization over three abstract raw-string storage operations that subclasses
 * supply. Put wraps the value in a CacheItem with its expiry and ETag, serializes it and passes
 * the string to PutRawStringAsync. Get reads the string back, deserializes it into a CacheItem and
 * unwraps Contents. Serialization and deserialization failures are logged and swallowed, so
 * callers get null or a completed task rather than an exception.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace CydeBex.Services
{
    public abstract class CacheProviderBase : ICacheProvider
    {
        public abstract Task PutRawStringAsync(string key, string raw);
        public abstract Task<string> GetRawStringAsync(string key);
        public abstract Task RemoveAllAsync();

        public Task<string> GetAsync(string key)
        {
            return GetAsync<string>(key);
        }

        public async Task<T?> GetAsync<T>(string key) where T: class
        {
            return (await GetCacheItemAsync<T>(key))?.Contents;
        }

        /// <summary>
        /// Returns null when nothing is stored under the key or the stored JSON cannot be read as
        /// CacheItem&lt;T&gt;. Expiry is not checked here, so an expired item is still returned and
        /// only this method exposes IsExpired to the caller.
        /// </summary>
        public async Task<CacheItem<T>?> GetCacheItemAsync<T>(string key) where T: class
        {
            var raw = await GetRawStringAsync(key).ConfigureAwait(false);

            System.Console.WriteLine("RAW JSON: " + key + "=" + raw);
            
            if (string.IsNullOrEmpty(raw))
            {
                return null;
            }

            try
            {
                return JsonConvert.DeserializeObject<CacheItem<T>>(raw);
            }
            catch (Exception error)
            {
                
                EventService.LogException(error, true);
            }

            return null;
        }

        public Task PutAsync(string key, string value, TimeSpan? expiresIn = null, string? eTag = null) {
            return PutAsync<string>(key, value, expiresIn, eTag);
        }

        public Task PutAsync<T>(string key, T value, TimeSpan? expiresIn = null, string? eTag = null) where T : class
        {
            try
            {
                // Without expiresIn the item never expires; with a five-minute TimeSpan,
                // ExpirationDate becomes UtcNow plus five minutes.
                var raw = JsonConvert.SerializeObject(new CacheItem<T>()
                {
                    Contents = value,
                    ExpirationDate = expiresIn.HasValue ? DateTime.UtcNow + expiresIn.Value : DateTime.MaxValue,
                    ETag = eTag
                });

                return this.PutRawStringAsync(key, raw);
            }
            catch (Exception error)
            {
                EventService.LogException(error, true);
            }
            
            return Task.CompletedTask;
        }
    }
}
