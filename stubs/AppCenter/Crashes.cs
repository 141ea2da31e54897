// Stand-in for Microsoft.AppCenter.Crashes: TrackError writes the error as one line to the
// local trace log, together with the text of the attachments that the app's
// GetErrorAttachments callback returns. Nothing is uploaded.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        /// <summary>
        /// Asked for the attachments of each error report.
        /// </summary>
        public static Func<ErrorReport, IEnumerable<ErrorAttachmentLog>> GetErrorAttachments { get; set; }

        public static void TrackError(Exception exception)
        {
            var report = new ErrorReport(exception);
            var text = exception == null ? "(null)" : exception.ToString();

            try
            {
                var attachments = GetErrorAttachments?.Invoke(report);
                if (attachments != null)
                {
                    var texts = attachments.Where(a => a != null).Select(a => a.Text).ToArray();
                    if (texts.Length > 0)
                    {
                        text += " [" + string.Join("; ", texts) + "]";
                    }
                }
            }
            catch (Exception ex)
            {
                text += " [attachments failed: " + ex.Message + "]";
            }

            AppCenter.Log("AppCenter.Crashes", text);
        }
    }

    /// <summary>
    /// What one error report holds: the exception and when it was reported.
    /// </summary>
    public class ErrorReport
    {
        public ErrorReport(Exception exception)
        {
            Exception = exception;
            AppErrorTime = DateTimeOffset.UtcNow;
        }

        public Exception Exception { get; }

        public DateTimeOffset AppErrorTime { get; }
    }

    /// <summary>
    /// A text attached to an error report.
    /// </summary>
    public class ErrorAttachmentLog
    {
        public string Text { get; private set; }

        public string FileName { get; private set; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName)
        {
            return new ErrorAttachmentLog { Text = text, FileName = fileName };
        }
    }
}
