/*
 * Holds user preferences and sign-in state as one object, stored as JSON in SecureStorage under a
 * fixed key, or in a JSON file at PathService.AppSettingsPath when secure storage throws
 * PlatformNotSupportedException. Init loads it asynchronously into the shared static instance,
 * while Instance loads it lazily and synchronously if Init has not yet filled it. Load falls back
 * to a default object on missing, empty or unreadable data. Save writes whatever object it is
 * given and does not change the shared instance.
 */
using Humanizer;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace CydeBex
{
    public class AppSettings
    {
        public const bool TESTER_MODE = false;
        private const string APPSETTINGS_FILENAME = "com.cydebex.poolmath.2";
        public static async Task Init()
        {
            EventService.Log("Loading AppSettings");

            instance = await AppSettings.Load();

            EventService.Log("Loaded AppSettings");
        }

        private static AppSettings instance;
        /// <summary>
        /// When true and no instance exists yet, the next Instance read skips loading and starts
        /// from defaults, then clears this flag. Setting it does not by itself discard an instance
        /// already loaded.
        /// </summary>
        public static bool Reset = false;

        #region Constructors

        public AppSettings()
        {
            this.PastFirstRun = false;
        }

        #endregion Constructors

        #region Properties

        public int AppTheme { get; set; }

        public bool PastFirstRun { get; set; }

        public bool DeclinedSubscribe { get; set; }

        public bool DeclinedLogin { get; set; }

        public bool TestMode { get; set; }

        public bool HideTips { get; set; }

        public bool HideSubscribeTip1 { get; set; }

        public bool HideSubscribeTip2 { get; set; }

        /// <summary>
        /// Auth Secret for user
        /// </summary>
        public string AuthToken { get; set; }

        /// <summary>
        /// Auth UUID for user
        /// </summary>
        public string AuthUserId { get; set; }

        /// <summary>
        /// Auth provider if not the internal one
        /// </summary>
        public string AuthProvider { get; set; }

        /// <summary>
        /// Name for the auth UUID user, provided by the provider
        /// </summary>
        public string AuthDisplayName { get; set; }

        #endregion Properties

        public string LastPoolConfigId { get; set; }

        /// <summary>
        /// Simple flag to indicate that the user has seen Automation to know to display it.
        /// Mirrors the user model automation property value.
        /// </summary>
        public bool UserHasAutomation { get; set; }

        public DateTime? SubscriptionExpires { get; set; }

        public string ServerUrl { get; set; }

        /// <summary>
        /// Only the token is checked; AuthUserId and the other auth fields do not affect the
        /// result.
        /// </summary>
        public bool IsAuthenticated()
        {
            return !string.IsNullOrEmpty(this.AuthToken);
        }

        public string ApiServerUrl { get; set; }

        #region Singleton and Load/Save

        public static AppSettings Instance
        {
            get {
                if (instance == null) { 
                    if (!Reset){
                        EventService.Log("Loading AppSettings");

                        // .Result blocks the calling thread until Load finishes.
                        instance = AppSettings.Load().Result;

                        EventService.Log("Loaded AppSettings");
                    }
                    
                    // Cleared on every lazy creation, whether loading was skipped or not, so Reset
                    // affects only one creation.
                    Reset = false;

                    // Covers the Reset path and a file fallback whose deserializer produced null.
                    if (instance == null) { 
                        instance = new AppSettings();
                    }
                }
                return instance;
            }
        }

        public static async Task<AppSettings> Load()
        {
            try
            {
                string appSetStr = await SecureStorage.PlatformGetAsync(APPSETTINGS_FILENAME);

                if (String.IsNullOrEmpty(appSetStr))
                { 
                    return new AppSettings();
                }
                else
                { 
                    // The ?? guard handles stored text that deserializes to null, such as the JSON
                    // literal null.
                    return JsonConvert.DeserializeObject<AppSettings>(appSetStr) ?? new AppSettings();
                }
            }
            catch (PlatformNotSupportedException)
            {
                try
                {
                    var serializer = new JsonSerializer();

                    // A missing file or malformed JSON lands in the catch below and yields
                    // defaults without logging.
                    using (var stream = System.IO.File.OpenRead(PathService.AppSettingsPath))
                    using (var sr = new StreamReader(stream))
                    using (var jsonTextReader = new JsonTextReader(sr))
                    {
                        return serializer.Deserialize<AppSettings>(jsonTextReader);
                    }
                }
                catch
                {
                    return new AppSettings();
                }

            }
            catch (Exception ex)
            {
                // Other failures are logged and still yield defaults, so Load does not throw to
                // its callers.
                EventService.Log(ex, true);

                return new AppSettings();
            }
        }

        /// <summary>
        /// Only PlatformNotSupportedException is handled; any other failure from secure storage or
        /// the file write is thrown to the caller.
        /// </summary>
        public static async Task Save(AppSettings settings)
        {
            try
            {
                // Every public property is written, AuthToken included, so the stored JSON holds
                // the sign-in secret.
                string appSetStr = JsonConvert.SerializeObject(settings);

                await SecureStorage.PlatformSetAsync(APPSETTINGS_FILENAME, appSetStr);
            }
            catch (PlatformNotSupportedException)
            {
                var serializer = new JsonSerializer();

                // FileMode.Create truncates an existing file, so each save replaces the whole
                // previous contents.
                using (var stream = System.IO.File.Open(PathService.AppSettingsPath, FileMode.Create))
                using (var sr = new StreamWriter(stream))
                using (var jsonTextWriter = new JsonTextWriter(sr))
                {
                    serializer.Serialize(jsonTextWriter, settings);
                }
            }
        }

        #endregion Singleton and Load/Save
    }
}
