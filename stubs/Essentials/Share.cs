// The stand-in device's Essentials: Share, Clipboard and Browser. What the app shares, copies
// and opens is recorded on the stand-in device's screen (StandInDevice.SharedItems,
// ClipboardText, OpenedUrls). The request types keep what the app gives them.
using System;
using System.IO;
using System.Threading.Tasks;
using AndroidHost;

namespace Xamarin.Essentials
{
    public static class Share
    {
        public static Task RequestAsync(string text)
        {
            return RequestAsync(text, null);
        }

        public static Task RequestAsync(string text, string title)
        {
            StandInDevice.RecordShare(new SharedItem(title, text, null, null));
            return Task.CompletedTask;
        }

        public static Task RequestAsync(ShareFileRequest request)
        {
            if (request?.File == null)
            {
                throw new ArgumentException("The request has no file to share.", nameof(request));
            }
            StandInDevice.RecordShare(new SharedItem(request.Title, null, request.File.FullPath, request.File.ContentType));
            return Task.CompletedTask;
        }
    }

    public abstract class ShareRequestBase
    {
        protected ShareRequestBase()
        {
        }

        public string Title { get; set; }
    }

    public class ShareFileRequest : ShareRequestBase
    {
        public ShareFileRequest(string title, ShareFile file)
        {
            Title = title;
            File = file;
        }

        public ShareFile File { get; set; }
    }

    public abstract class FileBase
    {
        internal FileBase(string fullPath, string contentType)
        {
            // This stub does not check fullPath. Essentials' FileBase throws for a null or blank
            // path, or for a path with no file name.
            FullPath = fullPath;
            ContentType = contentType;
            FileName = Path.GetFileName(fullPath);
        }

        public string FullPath { get; }

        public string ContentType { get; set; }

        public string FileName { get; set; }
    }

    public class ShareFile : FileBase
    {
        public ShareFile(string fullPath, string contentType)
            : base(fullPath, contentType)
        {
        }
    }

    public static class Clipboard
    {
        public static Task SetTextAsync(string text)
        {
            StandInDevice.ClipboardText = text;
            return Task.CompletedTask;
        }
    }

    public static class Browser
    {
        /// <summary>
        /// The page opens in the stand-in device's browser: the URL is recorded.
        /// </summary>
        public static Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }
            StandInDevice.RecordOpenedUrl(uri.AbsoluteUri);
            return Task.FromResult(true);
        }
    }

    public class BrowserLaunchOptions
    {
        public System.Drawing.Color? PreferredToolbarColor { get; set; }

        public System.Drawing.Color? PreferredControlColor { get; set; }

        public BrowserLaunchFlags Flags { get; set; }
    }

    [Flags]
    public enum BrowserLaunchFlags
    {
        None = 0,
        LaunchAdjacent = 1,
        PresentAsPageSheet = 2,
        PresentAsFormSheet = 4,
    }
}
