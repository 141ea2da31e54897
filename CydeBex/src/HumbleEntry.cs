/*
 * An Entry that only accepts digits, with at most one ',' or '.' separator when NumberIsDecimal is
 * set, and mirrors the parsed number into the bindable nullable double Value. Typing runs through
 * HumbleEntry_TextChanged, which checks the text, puts back the old text if the check fails, and
 * pushes the parsed number through UpdateValue without rewriting the text. Setting Value from code
 * goes through Value_Changed, which rewrites the text with UpdateText. Both paths detach the
 * TextChanged handler while they write Text, so a write doesn't call the handler again.
 */
using System.Text.RegularExpressions;
using System.Threading;
using Xamarin.Forms;

namespace CydeBex
{
    public class HumbleEntry : Entry
    {
        /// <summary>
        /// Matches "12", "12,5", "12." and "", but not "1.2.3" or "1a".
        /// </summary>
        static Regex rxDec = new Regex(@"^[0-9]{0,}([,.]{1}[0-9]{0,})?$",
            RegexOptions.Compiled | RegexOptions.Singleline);
        
        /// <summary>
        /// Digits only; the empty string also matches.
        /// </summary>
        static Regex rxInt = new Regex(@"^[0-9]{0,}$",
            RegexOptions.Compiled | RegexOptions.Singleline);

        public bool KeepNativeBorder { get; set; } = true;

        public bool NumberIsDecimal { get; set; } = true;

        public bool TreatEmptyAsZero { get; set; } = true;
        /// <summary>
        /// The last number pushed to or shown from Value; a new parse is compared with it, so
        /// typing "5" and then "5." sets Value only once.
        /// </summary>
        double? prevValue;

        public HumbleEntry() : base()
        {
            this.TextChanged += this.HumbleEntry_TextChanged;
            this.FontSize = Device.GetNamedSize(NamedSize.Body, this);
        }

        /// <summary>
        /// Read once for the type, so a later change to the thread culture is not seen.
        /// </summary>
        static string cultureDecimal = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        private void HumbleEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // In free-text mode nothing is checked and Value is left alone.
            if (IsFreeText)
                return;
            
            // Writing Text below raises TextChanged again, so the handler is taken off first.
            this.TextChanged -= this.HumbleEntry_TextChanged;
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                // skipUpdateText stops Value_Changed from writing "0" back into a box the user
                // just cleared.
                this.UpdateValue(this.TreatEmptyAsZero ? (double?)0f : null, skipUpdateText: true);
                prevValue = null;
            }
            else
            {
                string newStr = e.NewTextValue;
                    
                // A leading separator gets a zero, so ".5" is shown and parsed as "0.5".
                if (NumberIsDecimal && newStr.Length >= 1 && (newStr[0] == '.' || newStr[0] == ','))
                    newStr = "0" + newStr;

                Match mat = (this.NumberIsDecimal ? rxDec : rxInt).Match(newStr);
                if (mat == null || !mat.Success)
                {
                    // Rejected input, such as a typed letter, restores the previous text.
                    this.Text = e.OldTextValue;
                }
                else
                {
                    this.Text = newStr;
                    // Either separator is the decimal point: it is read as the culture's own, never
                    // as a thousands mark.
                    if (double.TryParse(mat.Value.Replace(",", cultureDecimal).Replace(".", cultureDecimal), out double k))
                    {
                        // This is also true when prevValue is null, so the first number typed is
                        // always pushed.
                        if (k != prevValue)
                        {
                            prevValue = k;
                            this.UpdateValue(k, skipUpdateText: true);
                        }
                    }
                }
            }
         
            this.TextChanged += this.HumbleEntry_TextChanged;
        }

        internal void UpdateText(string text)
        {
            this.TextChanged -= this.HumbleEntry_TextChanged;
            this.Text = text;
            this.TextChanged += this.HumbleEntry_TextChanged;
        }


        public bool HasDarkBackground { get; set; }

        /// <summary>
        /// Value_Changed rewrites the text on every change of Value, except a change that came from
        /// typing.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(
            nameof(Value), typeof(double?), typeof(HumbleEntry), defaultBindingMode: BindingMode.OneWay, propertyChanged: Value_Changed);

        public bool IsFreeText { get; set; }

        public double? Value {
            get => (double?)GetValue(ValueProperty);
            // Sets from code pass false, so the text follows the new value.
            set => this.UpdateValue(value, false);
        }

        /// <summary>
        /// set true by UpdateValue and reset to false by Value_Changed hook, or by UpdateValue
        /// itself when the value did not change
        /// </summary>
        internal bool SkipUpdateTextOnNextValueChange { get; set; }

         internal void UpdateValue(double? newValue, bool skipUpdateText)
        {
            if (skipUpdateText)
                this.SkipUpdateTextOnNextValueChange = true;
            this.SetValue(HumbleEntry.ValueProperty, newValue);
            this.SkipUpdateTextOnNextValueChange = false;
        }

        public static void Value_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is HumbleEntry hEntry) || hEntry is null)
                return;
            
            if (!hEntry.SkipUpdateTextOnNextValueChange)
            {
                // ToString uses the current culture, so 2.5 shows as "2,5" under a comma culture;
                // null shows as empty text.
                hEntry.UpdateText(newValue?.ToString() ?? string.Empty);
                // The text now shows this value, so typing the earlier number again pushes it.
                hEntry.prevValue = (double?)newValue;
            }
            
            hEntry.SkipUpdateTextOnNextValueChange = false;
        }

    }
}
