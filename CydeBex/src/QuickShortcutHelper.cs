using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CydeBex
{
    /// <summary>
    /// Holds the home-screen shortcut the platform received until the app has started, then opens
    /// its log editor; the editor asks "Which Pool" and runs the callback when it closes.
    /// </summary>
    public class QuickShortcutHelper
    {
        public static QuickShortcutHelper Instance { get; } = new QuickShortcutHelper();

        QuickShortcut queuedShortcut = QuickShortcut.None;
        Action queuedCallback;

        public void QueueQuickShortcut(QuickShortcut shortcut, Action callback)
        {
            queuedShortcut = shortcut;
            queuedCallback = callback;
        }

        public async Task DispatchQuickShortcut()
        {
            var shortcut = queuedShortcut;
            var callback = queuedCallback;
            queuedShortcut = QuickShortcut.None;
            queuedCallback = null;

            Page page = null;
            string logType = null;
            switch (shortcut)
            {
                case QuickShortcut.NewTestLog:
                    page = new TestLogPage(null, true, callback);
                    logType = "testlog";
                    break;
                case QuickShortcut.NewChemicalLog:
                    page = new ChemicalLogPage(null, true, callback);
                    logType = "chemlog";
                    break;
                case QuickShortcut.NewMaintenanceLog:
                    page = new MaintenanceLogPage(null, true, callback);
                    logType = "maintlog";
                    break;
                case QuickShortcut.NewNoteLog:
                    page = new NoteLogPage(null, true, callback);
                    logType = "notelog";
                    break;
                case QuickShortcut.NewCostLog:
                    page = new CostLogPage(null, true, callback);
                    logType = "costlog";
                    break;
            }

            // The same gate as the New Log chooser: one log of each type while unpaid. The logs are
            // read from the local database, as the start-up sync may not have listed them yet.
            if (!await SubscriptionHelper.MayAddLog(DataClient.Instance.GetLogs(DataClient.Instance.CurrentPool?.Id), logType))
            {
                return;
            }

            if (page != null)
            {
                await App.Instance.NavigateToModal(page);
            }
        }
    }
}
