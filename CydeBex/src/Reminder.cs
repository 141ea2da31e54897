/*
 * Tracks a recurring reminder by its last time and its interval in days, and decides whether it is
 * overdue. It also builds a Xamarin.Forms formatted string that reads as a short sentence. Only
 * IsOverdue depends on DoRemind; the text is built whatever that flag holds.
 */
using Humanizer;
using System;
using Xamarin.Forms;

namespace CydeBex
{
    public class Reminder
    {
        public Reminder()
        {
        }

        public DateTime? Last { get; set; }
        public int RemindAfterDays { get; set; }
        public string Name { get; set; }
        public bool DoRemind { get; set; }
        /// <summary>
        /// With no Last value the reminder is measured from DateTime.MinValue, so an enabled
        /// reminder never done counts as overdue. Example: Last at noon on the 1st with
        /// RemindAfterDays 7 is overdue once UtcNow passes noon on the 8th.
        /// </summary>
        public bool IsOverdue { get
            {
                if (DoRemind)
                {
                    return DateTime.UtcNow > ((Last ?? DateTime.MinValue).AddDays(RemindAfterDays));
                }
                return false;
            } }

        public FormattedString FormattedText { get {
                var namedSize = Device.GetNamedSize(NamedSize.Body, typeof(Label));
                var formatString = new FormattedString();
                if (Last.HasValue)
                {
                    // diff is now minus the due time, and the cast truncates it to whole days. Due
                    // 2.7 days ago shows 2. Before the due date the number is zero or negative.
                    var diff = DateTime.UtcNow - Last.Value.AddDays(RemindAfterDays);
                    formatString.Spans.Add(new Span { Text = Name, FontSize = namedSize });
                    formatString.Spans.Add(new Span { Text = " is ", FontSize = namedSize });
                    formatString.Spans.Add(new Span { Text = ((int)diff.TotalDays).ToString(), FontSize = namedSize });
                    formatString.Spans.Add(new Span { Text = " days overdue", FontSize = namedSize });
                } else
                {
                    formatString.Spans.Add(new Span { Text = Name, FontSize = namedSize });
                    formatString.Spans.Add(new Span { Text = " is overdue", FontSize = namedSize });
                }
                return formatString;
            } }
    }
}
