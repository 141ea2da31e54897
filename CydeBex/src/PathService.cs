/*
 * Builds the paths for the database, the settings file and the photo folder. Each path is computed
 * on first read and cached in a static field. On iOS the files go in Library, next to Documents;
 * elsewhere they go directly in the personal documents folder.
 */
using System;
using System.IO;
using Xamarin.Forms;
namespace CydeBex
{
    public static class PathService
    {
        /// <summary>
        /// These names are joined onto the platform folder, so changing one moves where existing
        /// data is looked for.
        /// </summary>
        private const string DB_FILENAME = "pools.db";
        private const string APPSETTINGS_FILENAME = "app-settings.json";
        private const string PHOTOS_DIR = "PoolImages";

        private static string databasePath;
        private static string appSettingsPath;
        private static string photosPath;

        public static string DatabasePath
        {
            get
            {
                if (databasePath == null)
                {
                    if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                    {
                        // For example, Documents at /app/Documents gives
                        // /app/Documents/../Library/pools.db, which the file system resolves to
                        // /app/Library/pools.db.
                        databasePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "..", "Library", DB_FILENAME);
                    }
                    else
                    {
                        databasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), DB_FILENAME);
                    }
                }
                return databasePath;
            }
        }

        public static string AppSettingsPath
        {
            get
            {
                if (appSettingsPath == null)
                {
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        appSettingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "..", "Library", APPSETTINGS_FILENAME);
                    }
                    else
                    {
                        appSettingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), APPSETTINGS_FILENAME);
                    }
                }
                return appSettingsPath;
            }
        }

        public static string PhotosPath
        {
            get
            {
                // Unlike the other two paths, an empty cached value here also triggers a rebuild.
                if (string.IsNullOrEmpty(photosPath))
                {
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        photosPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "..", "Library", PHOTOS_DIR);
                    }
                    else
                    {
                        photosPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), PHOTOS_DIR);
                    }
                    // The folder is created only on the first read. If it is removed later, the
                    // cached path is returned without creating the folder again.
                    if (!Directory.Exists(photosPath))
                        Directory.CreateDirectory(photosPath);
                }

                return photosPath;
            }
        }

    }
}
