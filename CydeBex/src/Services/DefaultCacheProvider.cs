/*
 * Stores each cache entry as a text file in CacheDirectory, named by Util.Hash of its key, and
 * registers the provider with the Xamarin.Forms DependencyService. CacheDirectory is static and
 * must be set before any read or write, because every path is built from it.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using PoolMath;

[assembly: Xamarin.Forms.Dependency(typeof(CydeBex.Services.DefaultCacheProvider))]
namespace CydeBex.Services
{
    public class DefaultCacheProvider : CacheProviderBase
    {
        public static string CacheDirectory { get; set; }

        public override async Task<string?> GetRawStringAsync(string key)
        {
            var targetPath = Path.Combine(CacheDirectory, Util.Hash(key));
            // A key with no file yields null, which the base class treats as a cache miss.
            if (!File.Exists(targetPath))
                return null;
            
            using var fs = File.OpenRead(targetPath);
            using var sr = new StreamReader(fs);

            return await sr.ReadToEndAsync().ConfigureAwait(false);
        }

        public override async Task PutRawStringAsync(string key, string value)
        {
            var targetPath = Path.Combine(CacheDirectory, Util.Hash(key));

            // CreateText overwrites any existing file for the key, so a put replaces the previous
            // entry.
            using var fs = File.CreateText(targetPath);
            await fs.WriteAsync(value).ConfigureAwait(false);
        }

        public override Task RemoveAllAsync()
        {
            // Deletes every file in the directory; a file that cannot be deleted is skipped and
            // stays behind.
            foreach(var file in Directory.GetFiles(CacheDirectory)) {
                try {
                    File.Delete(file);
                } catch {
                    //ignore
                }
            }
            return Task.CompletedTask;
        }
    }
}
