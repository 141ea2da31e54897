/*
 * Wraps a cached value with an optional ETag and a UTC expiration that defaults to never expiring.
 */
using System;
using Newtonsoft.Json;

namespace CydeBex.Services
{
    public class CacheItem<T>
    {
        public string ETag { get; set; }

        public DateTime ExpirationDate { get; set; } = DateTime.MaxValue;

        public bool IsExpired => DateTime.UtcNow > ExpirationDate;

        public T Contents { get; set; }
    }
}
