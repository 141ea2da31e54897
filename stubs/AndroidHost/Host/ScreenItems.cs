// Stand-in device: what the device screen holds for a launcher or test to show and answer: an
// open dialog (DisplayAlert / DisplayActionSheet / DisplayPromptAsync), the document chooser a
// file import opened, and what the app handed to the share sheet.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidHost
{
    public enum DialogKind
    {
        Alert,
        ActionSheet,
        Prompt,
    }

    /// <summary>
    /// A dialog open on the device. Answer it with one of its Buttons (or AnswerText for a
    /// prompt); the app's await then continues on the main loop.
    /// </summary>
    public sealed class DeviceDialog
    {
        internal DeviceDialog(Page page, AlertArguments alert)
        {
            Kind = DialogKind.Alert;
            Page = page;
            Arguments = alert;
            Title = alert.Title;
            Message = alert.Message;
            Accept = alert.Accept;
            Cancel = alert.Cancel;
            Buttons = new[] { alert.Accept, alert.Cancel }.Where(b => b != null).ToList();
        }

        internal DeviceDialog(Page page, ActionSheetArguments sheet)
        {
            Kind = DialogKind.ActionSheet;
            Page = page;
            Arguments = sheet;
            Title = sheet.Title;
            Cancel = sheet.Cancel;
            Destruction = sheet.Destruction;
            var buttons = new List<string>();
            if (sheet.Destruction != null)
            {
                buttons.Add(sheet.Destruction);
            }
            buttons.AddRange((sheet.Buttons ?? Enumerable.Empty<string>()).Where(b => b != null));
            if (sheet.Cancel != null)
            {
                buttons.Add(sheet.Cancel);
            }
            Buttons = buttons;
        }

        internal DeviceDialog(Page page, PromptArguments prompt)
        {
            Kind = DialogKind.Prompt;
            Page = page;
            Arguments = prompt;
            Title = prompt.Title;
            Message = prompt.Message;
            Accept = prompt.Accept;
            Cancel = prompt.Cancel;
            Placeholder = prompt.Placeholder;
            InitialValue = prompt.InitialValue;
            Buttons = new[] { prompt.Accept, prompt.Cancel }.Where(b => b != null).ToList();
        }

        public DialogKind Kind { get; }

        /// <summary>
        /// The page the app called DisplayAlert / DisplayActionSheet / DisplayPromptAsync on.
        /// </summary>
        public Page Page { get; }

        /// <summary>
        /// Xamarin.Forms' AlertArguments, ActionSheetArguments or PromptArguments.
        /// </summary>
        public object Arguments { get; }

        public string Title { get; }

        public string Message { get; }

        public string Accept { get; }

        public string Cancel { get; }

        public string Destruction { get; }

        public string Placeholder { get; }

        public string InitialValue { get; }

        /// <summary>
        /// Every button in the order shown (an action sheet: destruction, choices, cancel).
        /// </summary>
        public IReadOnlyList<string> Buttons { get; }

        public bool IsOpen { get; private set; } = true;

        /// <summary>
        /// Taps a button: an alert's accept gives true and its cancel false; an action sheet
        /// gives the button's text; a prompt's accept gives InitialValue and its cancel null.
        /// </summary>
        public void Answer(string button)
        {
            switch (Kind)
            {
                case DialogKind.Alert:
                    if (button == Accept && Accept != null)
                    {
                        Close(() => ((AlertArguments)Arguments).SetResult(true));
                    }
                    else if (button == Cancel)
                    {
                        Close(() => ((AlertArguments)Arguments).SetResult(false));
                    }
                    else
                    {
                        throw new ArgumentException($"The alert has no button \"{button}\".", nameof(button));
                    }
                    break;
                case DialogKind.ActionSheet:
                    if (!Buttons.Contains(button))
                    {
                        throw new ArgumentException($"The action sheet has no button \"{button}\".", nameof(button));
                    }
                    Close(() => ((ActionSheetArguments)Arguments).SetResult(button));
                    break;
                case DialogKind.Prompt:
                    if (button == Accept)
                    {
                        AnswerText(InitialValue);
                    }
                    else if (button == Cancel)
                    {
                        Close(() => ((PromptArguments)Arguments).SetResult(null));
                    }
                    else
                    {
                        throw new ArgumentException($"The prompt has no button \"{button}\".", nameof(button));
                    }
                    break;
            }
        }

        /// <summary>
        /// Types text into a prompt and taps its accept button.
        /// </summary>
        public void AnswerText(string text)
        {
            if (Kind != DialogKind.Prompt)
            {
                throw new InvalidOperationException("Only a prompt takes text.");
            }
            Close(() => ((PromptArguments)Arguments).SetResult(text));
        }

        /// <summary>
        /// The back button: the dialog closes as if cancelled.
        /// </summary>
        internal void Dismiss()
        {
            switch (Kind)
            {
                case DialogKind.Alert:
                    Close(() => ((AlertArguments)Arguments).SetResult(false));
                    break;
                case DialogKind.ActionSheet:
                    Close(() => ((ActionSheetArguments)Arguments).SetResult(Cancel));
                    break;
                case DialogKind.Prompt:
                    Close(() => ((PromptArguments)Arguments).SetResult(null));
                    break;
            }
        }

        void Close(Action setResult)
        {
            if (!IsOpen)
            {
                throw new InvalidOperationException("The dialog has already been answered.");
            }
            IsOpen = false;
            StandInDevice.CloseDialog(this);
            StandInDevice.OnMainThread(setResult);
        }

        public override string ToString()
        {
            return $"{Kind} \"{Title}\" {Message} [{string.Join(" | ", Buttons)}]";
        }
    }

    /// <summary>
    /// A document chooser the app opened (Intent.ActionGetContent through a chooser). Answer it
    /// with a file path, or null to cancel.
    /// </summary>
    public sealed class FileChooserRequest
    {
        readonly Action<string> complete;

        internal FileChooserRequest(string title, IReadOnlyList<string> mimeTypes, Action<string> complete)
        {
            Title = title;
            MimeTypes = mimeTypes;
            this.complete = complete;
        }

        public string Title { get; }

        public IReadOnlyList<string> MimeTypes { get; }

        public bool IsOpen { get; private set; } = true;

        /// <summary>
        /// Picks the file at path; null or empty cancels the chooser.
        /// </summary>
        public void Answer(string path)
        {
            if (!IsOpen)
            {
                throw new InvalidOperationException("The chooser has already been answered.");
            }
            IsOpen = false;
            StandInDevice.CloseFileChooser(this);
            StandInDevice.OnMainThread(() => complete(string.IsNullOrEmpty(path) ? null : System.IO.Path.GetFullPath(path)));
        }

        public override string ToString()
        {
            return $"File chooser \"{Title}\" ({string.Join(", ", MimeTypes)})";
        }
    }

    /// <summary>
    /// Something the app handed to the share sheet: a text (Title/Text) or a file
    /// (Title/FilePath/ContentType).
    /// </summary>
    public sealed class SharedItem
    {
        public SharedItem(string title, string text, string filePath, string contentType)
        {
            Title = title;
            Text = text;
            FilePath = filePath;
            ContentType = contentType;
        }

        public string Title { get; }

        public string Text { get; }

        public string FilePath { get; }

        public string ContentType { get; }

        public override string ToString()
        {
            return FilePath != null ? $"Shared file \"{Title}\": {FilePath} ({ContentType})" : $"Shared text \"{Title}\": {Text}";
        }
    }

    /// <summary>
    /// An exception that escaped work on the main thread: on a phone the app would crash.
    /// </summary>
    public sealed class AppCrashException : Exception
    {
        public AppCrashException(Exception inner)
            : base("The app crashed on the main thread: " + inner.Message, inner)
        {
        }
    }
}
