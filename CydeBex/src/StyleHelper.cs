/*
 * Reads and writes theme colors held in the application's resource dictionary, and supplies fixed
 * colors, a cached font size, and resource-key names for chemical types. GetColor is the single
 * read path: the Primary, PrimaryDark, Accent and similar getters go through it on each access, so
 * they follow later theme changes. SetTheme rewrites a fixed set of keys, including "DarkMode",
 * which IsDark reads back. The ColorFor methods return key names rather than colors, and
 * GetColorForLevelType resolves such a name through GetColor.
 */
#nullable enable

using PoolMath;
using PoolMath.Data;


using Xamarin.Forms;

namespace CydeBex
{
    /// <summary>
    /// Helpers for dealing with styles, colors, and fonts
    /// </summary>
    public static class StyleHelper
    {
        #region Colors

        /// <summary>
        /// Returns Transparent when App.Instance is null or the key is missing. A present value is
        /// cast to Color, so a key holding a non-Color resource throws InvalidCastException.
        /// </summary>
        public static Color GetColor ( string key )
        {
            var res = App.Instance?.Resources;
            return res != null && res.TryGetValue ( key, out var value ) ? (Color)value : Color.Transparent;
        }

        /// <summary>
        /// Builds a new Color from the fixed hex string on every access. It is independent of the
        /// theme.
        /// </summary>
        public static Color TfpBlue
        {
            get
            {
                return Color.FromHex ( "#3e73c4" );
            }
        }

        public static Color AlertRed
        {
            get
            {
                return Color.FromHex ( "#DA0606" );
            }
        }

        /// <summary>
        /// App primary color
        /// </summary>
        public static Color Primary
        {
            get
            {
                return StyleHelper.GetColor ( "Primary" );
            }
        }

        /// <summary>
        /// App color variation 1, should be darker than primary
        /// </summary>
        public static Color PrimaryDark
        {
            get
            {
                return StyleHelper.GetColor ( "PrimaryDark" );
            }
        }

        public static Color PrimaryDarkTranslucent
        {
            get
            {
                return StyleHelper.GetColor ( "PrimaryDarkTranslucent" );
            }
        }
        /// <summary>
        /// App accent color
        /// </summary>
        public static Color Accent
        {
            get
            {
                return StyleHelper.GetColor ( "Accent" );
            }
        }

        /// <summary>
        /// Uses the same hex value as AlertRed but is a separate property, so the two can change
        /// independently.
        /// </summary>
        public static Color AlertRecommendedColor
        {
            get
            {
                return Color.FromHex ( "#DA0606" );
            }
        }
        /// <summary>
        /// Delegates to TfpBlue, so changing TfpBlue changes this color too.
        /// </summary>
        public static Color AlertIdealColor
        {
            get
            {
                return TfpBlue;
            }
        }

        /// <summary>
        /// Evaluated once, when the class is first initialized. SetTheme later rewrites the
        /// "PrimaryIconAccentColor" resource, but this field keeps the value read at that moment,
        /// or Transparent if the resources were not available then.
        /// </summary>
        public static Color PrimaryIconAccentColor = GetColor ( "PrimaryIconAccentColor" );

        /// <summary>
        /// Fixed colors that do not depend on the resource dictionary or on SetTheme.
        /// </summary>
        public static Color NavigationText = Color.FromHex ( "#FFFFFF" );
        public static Color MainMenuBackgroundColor = Color.FromHex ( "#283441" );
        public static Color LabelSectionText = Color.FromHex ( "#6D6D72" );
        public static Color DetailTextColor = Color.FromHex ( "#979797" );
        public static Color SectionBackgroundColor = Color.FromHex ( "#FFFFFF" );
        public static Color BlackColor = Color.FromHex ( "#000000" );
        public static Color SelectedMenuItemBgColor = Color.FromRgb ( 10, 113, 216 );

        public static Color CostGreenColor = Color.FromHex ( "#84C269" );

        /// <summary>
        /// True only when the "DarkMode" resource equals Color.Black. A missing key gives
        /// Transparent and so false, as does the Color.White written by the light branch.
        /// </summary>
        public static bool IsDark
        {
            get
            {
                return GetColor ( "DarkMode" ) == Color.Black;
            }
        }
        /// <summary>
        /// Toggle dark mode.
        /// </summary>
        /// <param name="isDark">Use dark theme</param>
        public static void SetTheme ( bool isDark )
        {
            // Only a repeated dark request is skipped. A light request always rewrites every light
            // value, even when light is already active.
            if ( isDark && IsDark )
            {
                return;
            }

            // Unlike GetColor, this reads App.Instance and the "Primary" key directly, so both
            // must exist before SetTheme is called.
            var res = App.Instance.Resources;

            // Primary is read before any writes, and the light branch writes it into
            // PrimaryIconAccentColor.
            var primary = (Color)res["Primary"];
            var white = Color.White;
            var black = Color.Black;

            if ( isDark )
            {
                // dark mode
                res["DarkMode"] = Color.Black;
                // This divider value is overwritten by both platform branches below. Only the
                // branch values take effect.
                res["ColorDivider"] = Color.FromHex ( "#313131" );
                res["ColorPageBackground"] = black;
                res["ColorCardBackground"] = Color.FromHex ( "#181818" );
                res["ColorEntryBorder"] = Color.FromHex ( "#686868" );
                res["ColorTextDark"] = white;
                res["EntryBackgroundColor"] = black;
                res["InputBackgroundColor"] = Color.Transparent;
                res["TestResultsBoxBackgroundColor"] = Color.FromHex ( "#121212" );
                res["PrimaryTextColor"] = white;
                res["PlaceholderTextColor"] = Color.FromHex ( "#313131" );
                res["AccentImageTintColor"] = white;
                res["WeatherIconTintColor"] = Color.FromHex ( "#8B89A5" );
                res["PrimaryIconAccentColor"] = white;

                // In dark mode, the Android and other-platform branches set the same divider and
                // tab colors and differ only in TabBarUnselectedTabColor.
                if ( Device.RuntimePlatform == "Android" )
                {
                    res["ColorDivider"] = Color.FromHex ( "#404040" );
                    res["TabBarBackgroundColor"] = black;
                    res["TabBarTextColor"] = white;
                    res["TabBarUnselectedTabColor"] = Color.FromHex ( "#e1e1e1" );
                }
                else
                {
                    res["ColorDivider"] = Color.FromHex ( "#404040" );
                    res["TabBarBackgroundColor"] = black;
                    res["TabBarTextColor"] = white;
                    res["TabBarUnselectedTabColor"] = white;
                }
            }
            else
            {
                // default to light mode
                res["DarkMode"] = Color.White;
                res["ColorDivider"] = Color.FromHex ( "#eaeaea" );
                res["ColorPageBackground"] = Color.FromHex ( "#EAECF5" );
                res["ColorCardBackground"] = white;
                res["ColorEntryBorder"] = Color.FromHex ( "#DDDDE7" );
                res["ColorTextDark"] = black;
                res["EntryBackgroundColor"] = white;
                res["InputBackgroundColor"] = white;
                res["TestResultsBoxBackgroundColor"] = white;
                res["PrimaryTextColor"] = black;
                res["PlaceholderTextColor"] = Color.FromHex ( "#DDDDE7" );
                res["AccentImageTintColor"] = Color.FromHex ( "#bababa" );
                res["WeatherIconTintColor"] = black;
                res["PrimaryIconAccentColor"] = primary;

                // In light mode, the platforms differ in divider color, tab text color and
                // unselected tab color.
                if ( Device.RuntimePlatform == "Android" )
                {
                    res["ColorDivider"] = Color.FromHex ( "#ECECEC" );
                    res["TabBarBackgroundColor"] = white;
                    res["TabBarTextColor"] = black;
                    res["TabBarUnselectedTabColor"] = Color.FromHex ( "#a1a1a1" );
                }
                else
                {
                    res["ColorDivider"] = Color.FromHex ( "#C8C7CC" );
                    res["TabBarBackgroundColor"] = white;
                    res["TabBarTextColor"] = Color.FromHex ( "#A1A1A1" );
                    res["TabBarUnselectedTabColor"] = Color.FromHex ( "#A1A1A1" );
                }
            }
        }

        #endregion

        #region Fonts

        /// <summary>
        /// −1 marks "not computed yet". Any negative value triggers the lookup, and a real font
        /// size is never negative.
        /// </summary>
        private static double fontSizeMedium = -1;
        public static double FontSizeMedium
        {
            get
            {
                // The first access asks Device.GetNamedSize for the Body size of a Label. The
                // result is then cached in the static field for later calls.
                if ( fontSizeMedium < 0 )
                {
                    fontSizeMedium = Device.GetNamedSize ( NamedSize.Body, typeof ( Label ) );
                }

                return fontSizeMedium;
            }
        }
        #endregion

        #region Chemical Colors

        /// <summary>
        /// Returns a resource key name, not a Color, so the caller must resolve it, for example
        /// through GetColor. Several additions share one key; for example, all nine chlorine
        /// variants map to "FreeChlorineAccentColor".
        /// </summary>
        public static string ColorForChemicalType ( ChemicalAdditionType chem )
        {
            switch ( chem )
            {
                case ChemicalAdditionType.Chlorine1:
                case ChemicalAdditionType.Chlorine2:
                case ChemicalAdditionType.Chlorine3:
                case ChemicalAdditionType.Chlorine4:
                case ChemicalAdditionType.Chlorine5:
                case ChemicalAdditionType.Chlorine6:
                case ChemicalAdditionType.Chlorine7:
                case ChemicalAdditionType.Chlorine8:
                case ChemicalAdditionType.ChlorinePoolOpening:
                    return "FreeChlorineAccentColor";

                case ChemicalAdditionType.PhMinus:
                case ChemicalAdditionType.SodiumBisulfate:
                case ChemicalAdditionType.SodiumCarbonate:
                case ChemicalAdditionType.BakingSoda:
                case ChemicalAdditionType.PhPlus:
                case ChemicalAdditionType.SaltTreatmentAcid:
                case ChemicalAdditionType.SaltTreatmentAlkaline:
                case ChemicalAdditionType.SodiumBisulfatePoolOpening:
                case ChemicalAdditionType.SodiumCarbonatePoolOpening:
                    return "PhAccentColor";

                case ChemicalAdditionType.CyaConditioner:
                case ChemicalAdditionType.CyaSoftner:
                    return "CyaAccentColor";

                case ChemicalAdditionType.CalciumHardnessSoftner:
                case ChemicalAdditionType.CalciumHardnessConditioner:
                    return "CalciumHardnessAccentColor";

                // Only SodiumBicarb maps to the alkalinity key. SodiumCarbonate and BakingSoda map
                // to the pH key above.
                case ChemicalAdditionType.SodiumBicarb:
                    return "TotalAlkalinityAccentColor";

                case ChemicalAdditionType.SaltTreatmentBorates:
                case ChemicalAdditionType.Borates:
                    return "BoratesAccentColor";

                case ChemicalAdditionType.Salt:
                    return "SaltAccentColor";

                // Any chemical type not listed, including the enum's other members, falls back to
                // the "Black" key name.
                default:
                    return "Black"; // best to be obvious that it didn't find a valid key
            }
        }

        /// <summary>
        /// Resolves the key from ColorForLevelType. An unlisted level gives "Black", which yields
        /// Transparent if no resource has that key.
        /// </summary>
        public static Color GetColorForLevelType ( ChemicalLevelType levelType )
        {
            return GetColor ( ColorForLevelType ( levelType ) );
        }

        /// <summary>
        /// Csi has its own key here, although ColorForChemicalType maps no addition to
        /// "CsiAccentColor".
        /// </summary>
        public static string ColorForLevelType ( ChemicalLevelType levelType )
        {
            switch ( levelType )
            {
                case ChemicalLevelType.FreeChlorine:
                    return "FreeChlorineAccentColor";

                case ChemicalLevelType.Ph:
                    return "PhAccentColor";

                case ChemicalLevelType.Cya:
                    return "CyaAccentColor";

                case ChemicalLevelType.CalciumHardness:
                    return "CalciumHardnessAccentColor";

                case ChemicalLevelType.TotalAlkalinity:
                    return "TotalAlkalinityAccentColor";

                case ChemicalLevelType.Borates:
                    return "BoratesAccentColor";

                case ChemicalLevelType.Salt:
                    return "SaltAccentColor";

                case ChemicalLevelType.Csi:
                    return "CsiAccentColor";

                default:
                    return "Black"; // best to be obvious that it didn't find a valid key
            }
        }

        #endregion
    }
}
