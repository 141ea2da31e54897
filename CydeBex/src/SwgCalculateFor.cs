/*
 * Holds a name and a value string, together with constant strings for fc, percent and time.
 */
namespace CydeBex
{
    public class SwgCalculateFor
    {
        public const string FC = "fc";
        public const string PERCENT = "percent";
        public const string TIME = "time";
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
