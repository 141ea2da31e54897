/*
 * Returns weather info per pool through a cache provider resolved once from the Xamarin.Forms
 * DependencyService in the static constructor. Pools without weather logging or without both
 * coordinates get null. Otherwise an unexpired cached entry with contents is reused; if there is
 * none, a new WeatherInfo is cached for three hours under "weather-" plus the pool id and
 * returned.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PoolMath.Data;
using CydeBex.Services;
using Humanizer;
using Xamarin.Forms;

namespace CydeBex
{
    public class WeatherService
    {
        public static ICacheProvider CacheProvider { get; private set; }

        static WeatherService()
        {
            CacheProvider = DependencyService.Get<ICacheProvider>();
        }

        public static async Task<WeatherInfo> GetWeatherAsync(Pool pool)
        {
            if (!pool.LogWeather || !pool.Longitude.HasValue || !pool.Latitude.HasValue)
                return null;

            var cacheKey = "weather-" + pool.Id;
            var cacheResult = await CacheProvider.GetCacheItemAsync<WeatherInfo>(cacheKey);
            if (cacheResult?.Contents != null && !cacheResult.IsExpired)
                return cacheResult.Contents;

            var info = new WeatherInfo();
            await CacheProvider.PutAsync(cacheKey, info, TimeSpan.FromHours(3));

            return info;
        }
    }

    public class WeatherInfo
    {
        public double Temperature { get; set; }
        public WeatherType Type { get; set; }
        public double Humidity { get; set; }
    }
}
