/*
 * Builds and shares a summary of one pool through the platform share sheet. SharePool asks the
 * user what to share and takes one of two paths. The link path may first turn on sharing, generate
 * a share code and save the pool, then shares the pool's share URL. The text path writes an
 * overview and/or the logs from the last `days` days into a StringBuilder, then shares that text.
 * Both paths lay out their lines with the StringBuilderExtensions helpers, which pad a label and a
 * value to LINE_LEN characters.
 */
#nullable enable

using Humanizer;

using PoolMath;
using PoolMath.Data;

using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Xamarin.Essentials;

namespace CydeBex
{
    public static class SharePoolHelper
    {
        /// <summary>
        /// Width of every rule line and of every padded label/value line. For example, "  Volume:"
        /// (9 chars) plus "15000 gallons" (13 chars) gets 42 − 22 = 20 spaces between them.
        /// </summary>
        private const int LINE_LEN = 42;
    
        public static async Task SharePool ( Pool pool, int days = 7 )
        {
            if ( pool == null || pool.Overview == null )
            {
                return;
            }

            var action = await DialogService.DisplayActionSheet ( "Which pool information would you like to share?", "Cancel", null, "Share Link to My Pool", "Overview Only", "Recent Logs Only", "Overview + Recent Logs" );

            if ( action == "Cancel" )
            {
                return;
            }

            // "Overview + Recent Logs" sets both flags. The other two text options set one flag
            // each. The link option sets neither.
            bool isOverview = action == "Overview Only" || action == "Overview + Recent Logs";
            bool isLogs = action == "Recent Logs Only" || action == "Overview + Recent Logs";
            // A share code is generated and saved only the first time. Once ShareWithCode is true,
            // the existing code is reused and nothing is saved.
            if ( action == "Share Link to My Pool" )
            {
                // generate share code and get url for sharing

                if ( !pool.ShareWithCode )
                {
                    pool.ShareWithCode = true;
                    // The code is generated before SavePool so that the saved pool already carries
                    // it.
                    pool.GenerateShareCode ();

                    // The HUD is dismissed in the finally block, so it is cleared even when
                    // SavePool throws. That exception still propagates out of SharePool.
                    HudService.ShowHud ( "Generating Link..." );
                    Pool savedPool;
                    try
                    {
                        savedPool = await DataClient.Instance.SavePool ( pool );
                    }
                    finally
                    {
                        HudService.Dismiss ();
                    }

                    // SavePool gives null when the save failed: the flag is cleared, so a retry
                    // saves again, and no link to an unsaved code is shared.
                    if ( savedPool == null )
                    {
                        pool.ShareWithCode = false;
                        await DialogService.DisplayGenericNetworkErrorDialog ();
                        return;
                    }
                }

                // When the URL is null or empty, nothing is shared and the user sees no message.
                var shareUrl = pool.GetShareUrl ();
                if ( !string.IsNullOrEmpty ( shareUrl ) )
                {
                    await Share.RequestAsync ( shareUrl );
                }
            }
            else
            {
                var builder = new StringBuilder ();

                if ( isOverview )
                {
                    builder.Append ( new string ( '=', LINE_LEN ) );

                    builder.AppendLine ();
                    builder.Append ( pool.Name ?? "My Pool" );
                    builder.AppendLine ();

                    builder.Append ( new string ( '-', LINE_LEN ) );
                    builder.AppendLine ();

                    // Uses the padded extension overload: the label sits on the left and the value
                    // is pushed right so the line ends at LINE_LEN.
                    builder.AppendLine ( "  Build Type:", pool.BuildType.ToString (), LINE_LEN );
                    // The volume unit word comes from PoolVolumeUnit. Metric gives "liters", and
                    // any other value gives "gallons".
                    builder.AppendLine ( "  Volume:", pool.Volume.ToString () + " " + ( pool.PoolVolumeUnit == Units.Metric ? "liters" : "gallons" ), LINE_LEN );

                    // The ?? chain takes the first non-null date in this fixed order, not the
                    // newest one. For example, with LastFC and LastCC null and LastPH set, it
                    // yields LastPH. Only HasValue is read, as a gate that says some test exists.
                    DateTime? latestTestDate =
                                pool.Overview.LastFC ??
                                pool.Overview.LastCC ??
                                pool.Overview.LastPH ??
                                pool.Overview.LastTA ??
                                pool.Overview.LastCH ??
                                pool.Overview.LastCYA ??
                                pool.Overview.LastSalt ??
                                pool.Overview.LastBorates ??
                                pool.Overview.LastWaterTemp ??
                                pool.Overview.LastCSI;

                    if ( latestTestDate.HasValue )
                    {
                        builder.Append ( new string ( '-', LINE_LEN ) );
                        builder.AppendLine ();
                        // A single string argument binds to StringBuilder's own
                        // AppendLine(string), not to the extension methods below.
                        builder.AppendLine ( "  Latest Test Result Summary:" );
                        if ( pool.Overview.FreeChlorine.HasValue )
                        {
                            // Free chlorine is shown with one decimal, followed by Humanizer's
                            // relative time for LastFC. The utcDate: true argument makes Humanizer
                            // treat the stored date as UTC.
                            builder.AppendLine ( "    FC:", pool.Overview.FreeChlorine.Value.ToString ( "0.0" ) + " (" + pool.Overview.LastFC.Value.Humanize ( utcDate: true ) + ")", LINE_LEN );
                        }
                        if ( pool.Overview.CombinedChlorine.HasValue )
                        {
                            builder.AppendLine ( "    CC:", pool.Overview.CombinedChlorine.Value.ToString ( "0.0" ) + " (" + pool.Overview.LastCC.Value.Humanize ( utcDate: true ) + ")", LINE_LEN );
                        }
                        if ( pool.Overview.Ph.HasValue )
                        {
                            builder.AppendLine ( "    pH:", pool.Overview.Ph.Value.ToString ( "0.0" ) + " (" + pool.Overview.LastPH.Value.Humanize ( utcDate: true ) + ")", LINE_LEN );
                        }
                        if ( pool.Overview.TotalAlkalinity.HasValue )
                        {
                            // TA, CH, CYA, salt and borates are rounded to whole numbers by the
                            // "0" format.
                            builder.AppendLine ( "    TA:", pool.Overview.TotalAlkalinity.Value.ToString ( "0" ) + " (" + pool.Overview.LastTA.Value.Humanize ( utcDate: true ) + ")", LINE_LEN );
                        }
                        if ( pool.Overview.CalciumHardness.HasValue )
                        {
                            builder.AppendLine ( "    CH:", pool.Overview.CalciumHardness.Value.ToString ( "0" ) + " (" + pool.Overview.LastCH.Value.Humanize ( utcDate: true ) + ")", LINE_LEN );
                        }
                        if ( pool.Overview.Cya.HasValue )
                        {
                            builder.AppendLine ( "    CYA:", pool.Overview.Cya.Value.ToString ( "0" ) + " (" + pool.Overview.LastCYA.Value.Humanize ( utcDate: true ) + ")", LINE_LEN );
                        }
                        // From here on, a value also needs the pool's matching Track flag. A
                        // stored salt reading is left out when TrackSalt is off.
                        if ( pool.Overview.Salt.HasValue && pool.TrackSalt )
                        {
                            builder.AppendLine ( "    SALT:", pool.Overview.Salt.Value.ToString ( "0" ) + " (" + pool.Overview.LastSalt.Value.Humanize ( utcDate: true ) + ")", LINE_LEN );
                        }
                        if ( pool.Overview.Borates.HasValue && pool.TrackBorates )
                        {
                            builder.AppendLine ( "    BORATES:", pool.Overview.Borates.Value.ToString ( "0" ) + " (" + pool.Overview.LastBorates.Value.Humanize ( utcDate: true ) + ")", LINE_LEN );
                        }
                        if ( pool.Overview.WaterTemp.HasValue && pool.TrackWaterTemp )
                        {
                            builder.AppendLine ( "    TEMPERATURE:", pool.Overview.WaterTemp.Value.ToString ( "0" ) + "° (" + pool.Overview.LastWaterTemp.Value.Humanize ( utcDate: true ) + ")", LINE_LEN );
                        }
                        if ( pool.Overview.CSI.HasValue && pool.TrackCSI )
                        {
                            // CSI keeps two decimals. For example, −0.312 prints as "-0.31".
                            builder.AppendLine ( "    CSI:", pool.Overview.CSI.Value.ToString ( "0.00" ) + " (" + pool.Overview.LastCSI.Value.Humanize ( utcDate: true ) + ")", LINE_LEN );
                        }
                    }

                    // The closing rule is written even when no test summary was added above.
                    builder.Append ( new string ( '=', LINE_LEN ) );
                    builder.AppendLine ();
                }

                if ( isLogs )
                {
                    // Imperial pools get month-first dates, and others get ISO-style year-first
                    // dates. "hh" is the 12-hour clock, paired with the AM/PM marker "tt".
                    string format = pool.Units == Units.Imperial ? "MM-dd-yyyy @ hh:mm tt" : "yyyy-MM-dd @ hh:mm tt";
                    var oldestDate = DateTime.UtcNow.AddDays ( days * -1 );
                    // The null-conditional chain makes results null when Logs is null. Otherwise
                    // results holds the in-window entries, newest first.
                    var results = DataClient.Instance.Logs
                                     ?.Where ( l => l.LogTimestamp >= oldestDate )
                                     ?.OrderByDescending ( l => l.LogTimestamp )
                                     ?.ToList ();

                    // With no logs in range there is nothing to share unless the overview was
                    // built, which is then shared alone.
                    if ( !isOverview && ( results == null || !results.Any () ) )
                    {
                        return;
                    }

                    // Each entry is matched by type below. An entry that is none of the four types
                    // adds nothing.
                    foreach ( var r in results )
                    {
                        var d = r.LogTimestamp;
                        d = d.ToLocalTime ();
                        var ts = d.ToString ( format );

                        if ( r is TestLog t )
                        {
                            builder.Append ( new string ( '-', LINE_LEN ) );
                            builder.AppendLine ();
                            // The entry heading puts the kind on the left and the local timestamp
                            // right-aligned.
                            builder.AppendLine ( "Test Results", ts, LINE_LEN );
                            builder.Append ( new string ( '-', LINE_LEN ) );
                            builder.AppendLine ();

                            if ( t.FreeChlorine.HasValue )
                            {
                                builder.AppendLine ( "  Free Chlorine:", t.FreeChlorine.Value.ToString ( "0.0" ), LINE_LEN );
                            }
                            if ( t.CombinedChlorine.HasValue )
                            {
                                builder.AppendLine ( "  Combined Chlorine:", t.CombinedChlorine.Value.ToString ( "0.0" ), LINE_LEN );
                            }
                            if ( t.Ph.HasValue )
                            {
                                builder.AppendLine ( "  pH:", t.Ph.Value.ToString ( "0.0" ), LINE_LEN );
                            }
                            if ( t.TotalAlkalinity.HasValue )
                            {
                                builder.AppendLine ( "  Total Alkalinity:", t.TotalAlkalinity.Value.ToString ( "0" ), LINE_LEN );
                            }
                            if ( t.CalciumHardness.HasValue )
                            {
                                builder.AppendLine ( "  Calcium Hardness:", t.CalciumHardness.Value.ToString ( "0" ), LINE_LEN );
                            }
                            if ( t.Cya.HasValue )
                            {
                                builder.AppendLine ( "  CYA:", t.Cya.Value.ToString ( "0" ), LINE_LEN );
                            }
                            if ( t.Salt.HasValue )
                            {
                                builder.AppendLine ( "  Salt:", t.Salt.Value.ToString ( "0" ), LINE_LEN );
                            }
                            if ( t.Borates.HasValue )
                            {
                                builder.AppendLine ( "  Borates:", t.Borates.Value.ToString ( "0" ), LINE_LEN );
                            }
                            if ( t.WaterTemp.HasValue )
                            {
                                // The unit letter comes from the log's own WaterTempUnits, not the
                                // pool's. Metric gives "C", and anything else gives "F".
                                builder.AppendLine ( "  Temperature:", t.WaterTemp.Value.ToString ( "0" ) + "°" + ( t.WaterTempUnits == Units.Metric ? "C" : "F" ), LINE_LEN );
                            }
                            // Only CSI is filtered by a pool Track flag in log entries. Salt,
                            // borates and temperature print whenever they have a value.
                            if ( t.CSI.HasValue && pool.TrackCSI )
                            {
                                builder.AppendLine ( " CSI:", t.CSI.Value.ToString ( "0.00" ), LINE_LEN );
                            }

                            builder.AppendLine ();
                        }
                        else if ( r is ChemicalLog c )
                        {
                            builder.Append ( new string ( '-', LINE_LEN ) );
                            builder.AppendLine ();
                            builder.AppendLine ( "Chemical Addition", ts, LINE_LEN );
                            builder.Append ( new string ( '-', LINE_LEN ) );
                            builder.AppendLine ();

                            // With four arguments, the call binds to the params-object overload,
                            // which runs AppendFormat and then adds a newline.
                            builder.AppendLine ( "  + {0} {1} of {2}", c.Amount, c.Unit, c.Chemical.Value );
                            builder.AppendLine ();
                        }
                        else if ( r is MaintenanceLog m )
                        {
                            builder.Append ( new string ( '-', LINE_LEN ) );
                            builder.AppendLine ();
                            builder.AppendLine ( "Maintenance", ts, LINE_LEN );
                            builder.Append ( new string ( '-', LINE_LEN ) );
                            builder.AppendLine ();

                            var work = new System.Collections.Generic.List<string> ();
                            if ( m.Vacuumed )
                            {
                                work.Add ( "Vacuumed" );
                            }
                            if ( m.CleanedFilter )
                            {
                                work.Add ( "Cleaned Filter" );
                            }
                            if ( m.Backwashed )
                            {
                                work.Add ( "Backwashed" );
                            }
                            if ( m.Brushed )
                            {
                                work.Add ( "Brushed" );
                            }

                            builder.AppendLine ( "  " + string.Join ( ", ", work ) );
                            if ( m.FlowRate.HasValue )
                            {
                                // ToString on the nullable gives the text of the underlying value,
                                // because HasValue was checked first.
                                builder.AppendLine ( "  Flow Rate:", m.FlowRate.ToString (), LINE_LEN );
                            }
                            if ( m.Pressure.HasValue )
                            {
                                builder.AppendLine ( "  Pressure:", m.Pressure.ToString (), LINE_LEN );
                            }
                            if ( m.SWGCellPercent.HasValue )
                            {
                                builder.AppendLine ( "  SWG Cell:", m.SWGCellPercent.ToString () + "%", LINE_LEN );
                            }

                            builder.AppendLine ();
                        }
                        else if ( r is NoteLog n )
                        {
                            builder.Append ( new string ( '-', LINE_LEN ) );
                            builder.AppendLine ();
                            builder.AppendLine ( "Notes", ts, LINE_LEN );
                            builder.Append ( new string ( '-', LINE_LEN ) );
                            builder.AppendLine ();

                            builder.AppendLine ( n.Notes );
                            builder.AppendLine ();
                        }
                    }
                }

                // The second argument is the share sheet's title.
                await Share.RequestAsync ( builder.ToString (), "Share Pool Information" );
            }
        }

        /// <summary>
        /// Applies each key/value replacement in the dictionary's enumeration order, each one to
        /// the result of the previous one. Text produced by an earlier replacement can therefore be
        /// matched by a later key.
        /// </summary>
        static string FormatSection ( string text, System.Collections.Generic.Dictionary<string, string> replace )
        {
            foreach ( var pair in replace )
            {
                text = text.Replace ( pair.Key, pair.Value );
            }

            return text;
        }
    }

    /// <summary>
    /// Formatting extensions for StringBuilder to make nice sharable strings
    /// </summary>
    static class StringBuilderExtensions
    {
        /// <summary>
        /// Composite-format variant: the format placeholders are filled from args, then a line
        /// terminator is added.
        /// </summary>
        public static void AppendLine ( this StringBuilder sb, string format, params object[] args )
        {
            sb.AppendFormat ( format, args );
            sb.AppendLine ();
        }

        /// <summary>
        /// Pads name and value to exactly lineLength characters. For example, "    pH:" (7) and
        /// "7.4 (2 hours ago)" (17) get 42 − 24 = 18 spaces. Callers must keep name plus value
        /// within lineLength, because a negative count makes the string constructor throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static void AppendLine ( this StringBuilder sb, string name, string value, int lineLength )
        {
            var spaceAvailable = lineLength - ( name.Length + value.Length );
            sb.AppendFormat ( "{0}{1}{2}", name, new string ( ' ', spaceAvailable ), value );
            sb.AppendLine ();
        }

        /// <summary>
        /// Same padding as the AppendLine overload above, but with no line terminator, so the
        /// caller decides how the line ends.
        /// </summary>
        public static void Append ( this StringBuilder sb, string name, string value, int lineLength )
        {
            var spaceAvailable = lineLength - ( name.Length + value.Length );
            sb.AppendFormat ( "{0}{1}{2}", name, new string ( ' ', spaceAvailable ), value );
        }
    }
}
