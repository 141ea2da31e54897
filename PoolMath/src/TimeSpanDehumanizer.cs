/*
 * Turns text such as "1h 30m" or "2.5 days" into a TimeSpan. Each number followed by a run of
 * non-digits is read as a value and unit; the unit is stripped to letters, matched
 * case-insensitively against the second, minute, hour, day and week lists, and all matches are
 * summed. Text without any number-then-unit pair is read as a bare whole number of minutes.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Linq;

namespace PoolMath
{
	public static class TimeSpanDehumanizer
	{
		/// <summary>
		/// Lazy value plus greedy unit: "1h30m" yields 1 with "h" and 30 with "m", and in "2.5
		/// days" the dot stays in the value because the unit cannot start with a digit or dot.
		/// </summary>
		private const string rxTs = @"(?<val>[0-9\.]+?)(?<unit>[^0-9\.]+)";
		private const string rxMin = @"(?<val>[0-9\.]{1,})";
		private const string rxNonText = @"[^a-zA-Z]";
		private readonly static string[] minValues = {"m", "min", "mins", "minutes", "minute", "mn", "mns" };
		private readonly static string[] hourValues = {"h", "hr", "hrs", "hours", "hour"};
		private readonly static string[] weekValues = {"w", "wks", "wk", "weeks", "week"};
		private readonly static string[] dayValues = {"d", "days", "day"};
		private readonly static string[] secValues = { "s", "sec", "secs", "seconds", "second" };

		public static TimeSpan Dehumanize(string str){
			var mList = Regex.Matches(str, rxTs);
			TimeSpan ts = TimeSpan.Zero;
			if (mList == null || mList.Count <= 0)
			{
				// With no pair found, only a single digit run parsed by int.TryParse counts: "45"
				// gives 45 minutes, while "45.5" or "" give zero.
				var minMatch = Regex.Matches(str, rxMin);
				if (minMatch != null && minMatch.Count == 1) 
				{
					
					int min = 0;
					if(int.TryParse(minMatch?[0]?.Groups?["val"]?.Value, out min)){
						ts = ts.Add(TimeSpan.FromMinutes(min));
					}
				}
				return ts;
			}

			foreach (Match m in mList)
			{
				var val = m?.Groups?["val"]?.Value ?? string.Empty;
				// Stripping non-letters drops spaces and punctuation, so " hrs, " becomes "hrs"; a
				// number followed only by spaces, as in "30 ", leaves an empty unit and is
				// skipped, giving zero.
				var unit = Regex.Replace(m?.Groups?["unit"]?.Value ?? string.Empty, rxNonText, string.Empty);

				if (!string.IsNullOrEmpty(val) && !string.IsNullOrEmpty(unit))
				{
					double v = 0;
					// The pattern takes only '.' as the decimal point, so the invariant culture reads it.
					if (double.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
					{
						// A unit in none of the lists adds nothing, so in "3 fortnights 2h" only
						// the two hours count.
						if (minValues.Any(y => unit.Equals(y, StringComparison.CurrentCultureIgnoreCase)))
						{
							ts = ts.Add(TimeSpan.FromMinutes(v));
						}
						else if (hourValues.Any(y => unit.Equals(y, StringComparison.CurrentCultureIgnoreCase)))
						{
							ts = ts.Add(TimeSpan.FromHours(v));
						}
						else if (dayValues.Any(y => unit.Equals(y, StringComparison.CurrentCultureIgnoreCase)))
						{
							ts = ts.Add(TimeSpan.FromDays(v));
						}
						else if (weekValues.Any(y => unit.Equals(y, StringComparison.CurrentCultureIgnoreCase)))
						{
							// Weeks convert at seven days each: 1.5 weeks adds 10.5 days.
							ts = ts.Add(TimeSpan.FromDays(v * 7));
						}
						else if (secValues.Any(y => unit.Equals(y, StringComparison.CurrentCultureIgnoreCase)))
						{
							ts = ts.Add(TimeSpan.FromSeconds(v));
						}
					}
				}
			}
			return ts;
		}
	}
}
