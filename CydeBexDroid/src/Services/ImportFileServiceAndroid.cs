/*
 * Lets the user pick a file through the Android chooser and returns it as a readable stream, for
 * backups or CSV test logs. Both public methods funnel into Import, which first requests storage
 * read permission, then shows the chooser through IntermediateActivity and opens whatever URI
 * comes back.
 */
using Android.App;
using Android.Content;
using System;
using CydeBex.Services;
using System.IO;
using Android.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(CydeBex.Droid.Services.ImportFileServiceAndroid))]
namespace CydeBex.Droid.Services
{
    public class ImportFileServiceAndroid : IFileImportService
    {
        /// <summary>
        /// No MIME types are passed, so the picker stays unfiltered.
        /// </summary>
        public Task<Stream> ImportBackup() => Import("Choose a .poolmathbackup File");

        public Task<Stream> ImportCsv() => Import("Pick a .csv File with Test Logs", "text/plain", "text/csv", "text/x-csv", "application/csv", "application/x-csv", "text/comma-separated-values", "text/x-comma-separated-values", "text/tab-separated-values");

        /// <summary>
        /// Returns null if the user cancels the picker.
        /// </summary>
        async Task<Stream> Import(string title, params string[] fileTypes)
        {
            await Permissions.RequestAsync<Permissions.StorageRead>();

            var intent = new Intent(Intent.ActionGetContent);
            // The wildcard type keeps every file visible unless ExtraMimeTypes narrows the list.
            intent.SetType("*/*");
            // Limits the picker to items that can be opened as a stream.
            intent.AddCategory(Intent.CategoryOpenable);
            // A null or empty type list leaves the extra unset.
            if (fileTypes?.Length > 0)
                intent.PutExtra(Intent.ExtraMimeTypes, fileTypes);
            var chooserIntent = Intent.CreateChooser(intent, title ?? "Select file");

            try
            {
                var result = await IntermediateActivity.StartAsync(chooserIntent, 12345);
                var uri = result.Data;

                // Content URIs can only be read through the ContentResolver. Any other scheme is
                // opened as a plain file path.
                if (uri.Scheme == ContentResolver.SchemeContent)
                {
                    return Android.App.Application.Context.ContentResolver.OpenInputStream(uri);
                }
                else
                {
                    // For file URIs, the path component is the on-disk location.
                    var fileIn = new Java.IO.File(uri.Path);
                    return File.OpenRead(fileIn.AbsolutePath);
                }
            }
            catch (Android.Accounts.OperationCanceledException) { return null; }
            catch (System.OperationCanceledException) { return null; }
        }
    }
}
