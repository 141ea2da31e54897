/*
 * Wraps a platform preference store with typed helpers for strings, nullable doubles and
 * date-times. The store is fetched from the Xamarin.Forms DependencyService on first use and kept
 * in a static field. Doubles are stored as their ToString text and times as epoch values through
 * DateTimeExtensions. Named keys cover the water temperature unit and a per-chemical choice of
 * unit; each unit is saved as text and parsed back on read.
 */
using PoolMath;
using Rg.Plugins.Popup.Services;
using System;
using CydeBex.Services;
using Xamarin.Forms;

namespace CydeBex
{
    public class SimplePreference
    {
        const string WaterTempUnit = "WaterTempUnitPref";
        public const string SwgCellPercent = "SwgCellPercent";
        public const string SwgRunTime = "SwgRunTime";

        public string Value { get; set; }

        static IPreferenceProvider preferences;

        /// <summary>
        /// The store is resolved on the first access only; later calls reuse the cached instance.
        /// </summary>
        private static IPreferenceProvider Preferences
        {
            get
            {
                if (preferences == null)
                {
                    preferences = DependencyService.Get<IPreferenceProvider>();
                }
                return preferences;
            }
        }

        public static string Get(string key, string defaultValue = null)
        {
            return Preferences.Get(key, defaultValue);
        }

        public static void Set(string key, string value)
        {
            Preferences.Set(key, value);
        }

        /// <summary>
        /// The default goes to the store as text and is parsed like a stored value. Both empty text
        /// and text that double.TryParse rejects give null. ToString and TryParse both follow the
        /// current culture.
        /// </summary>
        public static double? Get(string key, double? defaultValue = null)
        {
            var s = Preferences.Get(key, defaultValue?.ToString());
            if (string.IsNullOrEmpty(s))
            {
                return null;
            }

            if (double.TryParse(s, out double value))
            {
                return value;
            }
            return null;
        }

        public static void Set(string key, double? value)
        {
            Preferences.Set(key, value?.ToString());
        }

        /// <summary>
        /// The fallback handed to the store is the epoch form of DateTime.MinValue, and it is
        /// converted back through DateTimeFromEpoch.
        /// </summary>
        public static DateTime Get(string key, DateTime defaultValue)
        {
            var ms = Preferences.Get(key, DateTimeExtensions.EpochFromDateTime(DateTime.MinValue));
            return DateTimeExtensions.DateTimeFromEpoch(ms);
        }

        public static bool IsExpired(string key, TimeSpan window)
        {
            var lastTime = Get(key, DateTime.MinValue);
            // True once now is later than lastTime plus window. For example, a time stored at
            // 10:00 with a one-hour window gives false until 11:00 and true after.
            if (DateTime.UtcNow > lastTime.Add(window))
            {
                return true;
            }
            return false;
        }

        public static void Set(string key, DateTime value)
        {
            Preferences.Set(key, DateTimeExtensions.EpochFromDateTime(value));
        }

        /// <summary>
        /// Only "metric" is compared ignoring case; "us" and "imperial" must match exactly. Any
        /// other text, or no stored text, gives null.
        /// </summary>
        public static Units? GetWaterTempUnit()
        {
            var u = Get(WaterTempUnit, string.Empty);
            if (!string.IsNullOrEmpty(u))
            {
                if (u.Equals("metric", StringComparison.OrdinalIgnoreCase))
                {
                    return Units.Metric;
                }
                if (u.Equals("us"))
                {
                    return Units.Us;
                }
                if (u.Equals("imperial"))
                {
                    return Units.Imperial;
                }
            }

            return null;
        }

        /// <summary>
        /// A null unit returns early and leaves any stored value untouched rather than clearing it.
        /// </summary>
        public static void SetWaterTempUnit(Units? unit)
        {
            if (!unit.HasValue)
            {
                return;
            }
            if (unit == Units.Us)
            {
                Set(WaterTempUnit, "us");
            }
            else if (unit == Units.Metric)
            {
                Set(WaterTempUnit, "metric");
            }
            else if (unit == Units.Imperial)
            {
                Set(WaterTempUnit, "imperial");
            }
        }

        /// <summary>
        /// Each addition type has its own key, made by appending the enum name to a fixed prefix.
        /// The stored text is parsed ignoring case, and text that names no UnitOfMeasurement gives
        /// null.
        /// </summary>
        public static UnitOfMeasurement? GetChemicalAdditionUnit(ChemicalAdditionType additionType)
        {
            var u = Get("ChemicalLogSelectedUnitPref_" + additionType.ToString(), string.Empty);
            if (string.IsNullOrEmpty(u))
            {
                return null;
            }
            if (Enum.TryParse(u, true, out UnitOfMeasurement result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// A null unit keeps the earlier choice. Otherwise the enum name is stored, which
        /// GetChemicalAdditionUnit parses back.
        /// </summary>
        public static void SetChemicalAdditionUnit(ChemicalAdditionType additionType, UnitOfMeasurement? unit)
        {
            if (!unit.HasValue)
            {
                return;
            }
            Set("ChemicalLogSelectedUnitPref_" + additionType.ToString(), unit.ToString());
        }
    }
}
