// The stand-in device's Essentials: Geolocation and Geocoding. The stand-in device gets no
// location fix (GetLocationAsync gives null, as a phone does when no fix comes in time) and has
// no geocoding service to ask (no placemarks, no locations).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Geolocation
    {
        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            return Task.FromResult<Location>(null);
        }
    }

    public static class Geocoding
    {
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude)
        {
            return Task.FromResult(Enumerable.Empty<Placemark>());
        }

        public static Task<IEnumerable<Location>> GetLocationsAsync(string address)
        {
            return Task.FromResult(Enumerable.Empty<Location>());
        }
    }

    public enum GeolocationAccuracy
    {
        Default = 0,
        Lowest = 1,
        Low = 2,
        Medium = 3,
        High = 4,
        Best = 5,
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public TimeSpan Timeout { get; set; }

        public GeolocationAccuracy DesiredAccuracy { get; set; }
    }

    public class Location
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public class Placemark
    {
        public string PostalCode { get; set; }

        public string Thoroughfare { get; set; }

        public string Locality { get; set; }

        public string AdminArea { get; set; }
    }
}
