/*
 * Wraps device location and geocoding. It can return the current street address, a postal code
 * with coordinates, coordinates for an address text, or a bare position fix. Location lookups use
 * medium accuracy. On WASM, the methods that read the device location return null or -1
 * coordinates without asking the device.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace CydeBex
{
    public class GeoService
    {
        public GeoService()
        {
        }

        public static async Task<string> GetCurrentAddress()
        {
            if (App.IsWASM)
            {
                return null;
            }

            // Waits up to ten seconds for a medium-accuracy fix.
            var location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10)));

            // With no location fix there is no address, as with no placemark.
            if (location == null)
            {
                return string.Empty;
            }

            var placemarks = await Geocoding.GetPlacemarksAsync(location.Latitude, location.Longitude);

            // Only the first placemark is used.
            var placemark = placemarks?.FirstOrDefault();

            if (placemark == null)
            {
                return string.Empty;
            }

            // Builds up to two lines, each ended by a newline: the street, then "Locality,
            // AdminArea" or whichever of the two exists. For example, Main St, Springfield and IL
            // give the lines "Main St" and "Springfield, IL". With none of the three fields
            // present, the result is empty.
            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrEmpty(placemark.Thoroughfare))
            {
                sb.AppendLine(placemark.Thoroughfare);
            }

            if (!string.IsNullOrEmpty(placemark.Locality) && !string.IsNullOrEmpty(placemark.AdminArea))
            {
                sb.Append(placemark.Locality + ", ");
                sb.AppendLine(placemark.AdminArea);
            }
            else if (!string.IsNullOrEmpty(placemark.Locality))
            {
                sb.AppendLine(placemark.Locality);
            }
            else if (!string.IsNullOrEmpty(placemark.AdminArea))
            {
                sb.AppendLine(placemark.AdminArea);
            }



            return sb.ToString();
        }

        public static async Task<Tuple<string,double,double>> GetCurrentZipAndPosition()
        {
            if (App.IsWASM)
            {
                // On WASM the result has a null postal code and -1 for both coordinates.
                return Tuple.Create<string, double, double>(null, -1.0,-1.0);
            }

            var location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10)));

            var placemarks = await Geocoding.GetPlacemarksAsync(location.Latitude, location.Longitude);

            var placemark = placemarks?.FirstOrDefault();

            // PostalCode is null when no placemark was found, while the coordinates still come
            // from the fix.
            return Tuple.Create(placemark?.PostalCode, location.Latitude, location.Longitude);
        }

        public static async Task<GpsCoordinates> GetPositionFromAddress(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return null;
            }

            var locations = await Geocoding.GetLocationsAsync(address);

            if (locations == null || !locations.Any())
            {
                return null;
            }

            // Only the first geocoded match is returned, as a GpsCoordinates.
            return locations.Select((l) =>
            {
                return new GpsCoordinates { Latitude = l.Latitude, Longitude = l.Longitude };
            }).FirstOrDefault();
        }

        public static async Task<Tuple<double, double>> GetLocation(TimeSpan timeout)
        {
            if (App.IsWASM)
            {
                return Tuple.Create<double, double>(-1.0, -1.0);
            }

            // Any exception from the request, or a null fix, yields null rather than throwing;
            // this differs from the (-1, -1) returned on WASM.
            try
            {
                var location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium, timeout));
                return Tuple.Create(location.Latitude, location.Longitude);
            }
            catch
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Plain latitude and longitude pair returned by GetPositionFromAddress.
    /// </summary>
    public class GpsCoordinates
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; } 
    }
}
