// Stand-in for Microsoft.AppCenter.Analytics: TrackEvent writes the event and its properties
// as one line to the local trace log instead of sending them.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            var text = name;
            if (properties != null && properties.Count > 0)
            {
                text += " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
            }

            AppCenter.Log("AppCenter.Analytics", text);
        }
    }
}
