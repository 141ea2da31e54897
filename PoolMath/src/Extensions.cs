/*
 * Small shared helpers: ETag strings made by hashing a date's round-trip text, conversions between
 * DateTime and Unix epoch seconds or milliseconds, an uppercase MD5 hex digest, and
 * tolerance-based comparison of doubles.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace PoolMath
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The round-trip "o" format keeps ticks and DateTimeKind, so dates that differ by one tick
        /// or only by kind get different tags.
        /// </summary>
        public static string ToEtag(this DateTime date)
        {
            var dateString = date.ToString("o");
            return dateString == null
                ? null
                : Util.Hash(dateString).Replace("-", "");
        }

        /// <summary>
        /// A null date yields a null tag instead of a hash.
        /// </summary>
        public static string ToEtag(this DateTime? date)
        {
            var dateString = date?.ToString("o");
            return dateString == null
                ? null
                : Util.Hash(dateString).Replace("-", "");
        }

        public static DateTime DateTimeFromEpoch(this int seconds)
        {
            // The result has UTC kind whatever the caller's time zone.
            return epochDate.AddSeconds(seconds);
        }

        public static DateTime DateTimeFromEpoch(this long seconds)
        {
            return epochDate.AddSeconds(seconds);
        }

        public static int EpochFromDateTime(this DateTime date)
        {
            // Truncates toward zero and overflows int after 2038. Local-kind dates are converted
            // to UTC first.
            return (int)(date.ToUniversalTime() - epochDate).TotalSeconds;
        }

        public static DateTime DateTimeFromEpochMs(this long milliseconds)
        {
            return epochDate.AddMilliseconds(milliseconds);
        }

        private static readonly DateTime epochDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    }

    public static class Util
    {
        public static string Hash(string input)
        {
            // Returns the MD5 digest as 32 uppercase hex characters with no dashes.
            return BitConverter.ToString(MD5.Create().ComputeHash(Encoding.Default.GetBytes(input))).Replace("-", String.Empty).ToUpperInvariant();
        }
    }

    public static class DoubleExtensions
    {
        /// <summary>
        /// The comparison is strict: with the default 0.01, 1.0 and 1.005 count as equal but 1.0
        /// and 1.02 do not.
        /// </summary>
        public static bool IsNearlyEqual(this double x, double y, double epsilon = 0.01)
        {
            return Math.Abs(x - y) < epsilon;
        }

        public static bool IsNearlyEqual(this double? x, double? y, double epsilon = 0.01)
        {
            // Two nulls count as equal, but a null against a value never does.
            return (!x.HasValue && !y.HasValue) || (x.HasValue && y.HasValue && x.Value.IsNearlyEqual(y.Value, epsilon));
        }
    }

}
