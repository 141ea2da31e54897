// Stand-in for the Microsoft.AppCenter SDK (the AppCenter class). Nothing is sent anywhere:
// Start and SetUserId only record what they were given and write one line to the local
// trace log (System.Diagnostics.Trace).
using System;
using System.Diagnostics;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// The user id that events and errors are tagged with in the log; null until set.
        /// </summary>
        public static string UserId { get; private set; }

        /// <summary>
        /// The service types passed to the last Start call (Analytics, Crashes).
        /// </summary>
        public static Type[] Services { get; private set; } = new Type[0];

        public static void Start(string appSecret, params Type[] services)
        {
            Services = services ?? new Type[0];
            Log("AppCenter", "Start " + string.Join(", ", Services.Select(s => s.Name)));
        }

        public static void SetUserId(string userId)
        {
            UserId = userId;
            Log("AppCenter", "SetUserId " + userId);
        }

        /// <summary>
        /// Writes one line to the local trace log (line breaks in the text become spaces).
        /// </summary>
        internal static void Log(string category, string text)
        {
            var user = UserId == null ? string.Empty : " [user " + UserId + "]";
            var line = DateTime.UtcNow.ToString("o") + user + " " + text;
            Trace.WriteLine(line.Replace('\r', ' ').Replace('\n', ' '), category);
        }
    }
}
