/*
 * Builds CSV text for test log entries: GetHeader writes the column titles and GetLine writes one
 * row per TestLogImport. Both are driven by the same twelve flags, so optional columns appear or
 * vanish together. The date, the five readings and the trailing Notes column are always written.
 * Each field passes through a quote overload that wraps it in double quotes and appends a comma,
 * and both methods strip the final comma before returning.
 */
using System;
using System.Globalization;

namespace PoolMath
{
    public class CsvExporter
    {
        /// <summary>
        /// Arguments map one-to-one, in order, onto the flags below. Flags used when building the
        /// header must not change before the rows are written, or the rows gain or lose cells
        /// relative to the header.
        /// </summary>
        public CsvExporter(bool cc, bool salt, bool borates, bool temp, bool pressure, bool flow, bool swg, bool csi,
            bool backwashed, bool cleaned, bool brushed, bool vacuumed)
        {
            CC = cc;
            Salt = salt;
            Borates = borates;
            Temp = temp;
            Pressure = pressure;
            Flow = flow;
            Swg = swg;
            Csi = csi;
            Backwashed = backwashed;
            Cleaned = cleaned;
            Brushed = brushed;
            Vacuumed = vacuumed;
        }

        public bool CC { get; set; }
        
        public bool Salt { get; set; }
        
        public bool Borates { get; set; }
        
        public bool Temp { get; set; }
        
        public bool Pressure { get; set; }
        
        public bool Flow { get; set; }
        
        public bool Swg { get; set; }
        
        public bool Csi { get; set; }
        
        public bool Backwashed { get; set; }
        
        public bool Cleaned { get; set; }
        
        public bool Brushed { get; set; }
        
        public bool Vacuumed { get; set; }

        public string GetHeader()
        {
            // Column order here must match GetLine field for field, so any new optional column
            // goes at the same position in both methods.
            string result = quote("Date");
            result += quote("FC");
            result += quote("pH");
            result += quote("TA");
            result += quote("CH");
            result += quote("CYA");
            if (CC) result += quote("CC");
            if (Salt) result += quote("Salt");
            if (Borates) result += quote("Borates");
            if (Temp) result += quote("Temp");
            if (Pressure) result += quote("Filter Pressure");
            if (Flow) result += quote("Flow Rate");
            if (Swg) result += quote("SWG Cell %");
            if (Csi) result += quote("CSI");
            if (Backwashed) result += quote("Backwashed");
            if (Cleaned) result += quote("Cleaned Filter");
            if (Brushed) result += quote("Brushed");
            if (Vacuumed) result += quote("Vacuumed");

            result += quote("Notes");


            // Only one comma is removed, because every field ends with a closing quote that stops
            // TrimEnd. With all flags off the result is seven quoted titles, from Date to Notes.
            return result.TrimEnd(',');
        }

        public string GetLine(TestLogImport item)
        {
            // Uses a 12-hour clock with an AM/PM marker, so an importer must parse "tt" back to
            // keep times after noon; the invariant culture always writes the marker.
            string result = quote(item.Timestamp.ToString("yyyy-MM-dd hh:mm:ss tt", CultureInfo.InvariantCulture));
            result += quote(item.FreeChlorine);
            result += quote(item.Ph);
            result += quote(item.TotalAlkalinity);
            result += quote(item.CalciumHardness);
            result += quote(item.Cya);
            if (CC) result += quote(item.CombinedChlorine);
            if (Salt) result += quote(item.Salt);
            if (Borates) result += quote(item.Borates);
            if (Temp) result += quote(item.WaterTemp);
            if (Pressure) result += quote(item.Pressure);
            if (Flow) result += quote(item.FlowRate);
            if (Swg) result += quote(item.SWGCellPercent);
            if (Csi) result += quote(item.CSI);
            if (Backwashed) result += quote(item.Backwashed);
            if (Cleaned) result += quote(item.CleanedFilter);
            if (Brushed) result += quote(item.Brushed);
            if (Vacuumed) result += quote(item.Vacuumed);
            // Notes is coalesced to an empty string because the string overload calls Replace on
            // its argument, which would throw on null. A null note becomes an empty quoted field.
            result += quote(item.Notes ?? string.Empty);

            return result.TrimEnd(',');
        }

        private string quote(bool val)
        {
            return "\"" + (val ? "True" : "False") + "\",";
        }

        /// <summary>
        /// A missing value writes an empty quoted field, so the column count is the same whether or
        /// not a reading was taken.
        /// </summary>
        private string quote(bool? val)
        {
            return "\"" + (val.HasValue ? (val.Value ? "True" : "False") : string.Empty) + "\",";
        }

        /// <summary>
        /// Uses the current culture's number format. The surrounding quotes keep a comma decimal
        /// separator inside the field, so 7.4 is written as "7.4" followed by the field comma.
        /// </summary>
        private string quote(double? val)
        {
            return "\"" + (val.HasValue ? val.Value.ToString() : string.Empty) + "\",";
        }

        private string quote(int? val)
        {
            return "\"" + (val.HasValue ? val.Value.ToString() : string.Empty) + "\",";
        }

        /// <summary>
        /// Embedded double quotes are doubled, so a value that contains one keeps the field
        /// boundaries.
        /// </summary>
        private string quote(string val)
        {
            return "\"" + val.Replace("\"", "\"\"") + "\",";
        }
    }
}
