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
            switch (shortcut)
            {
                case QuickShortcut.NewTestLog:
                    page = new TestLogPage(null, true, callback);
                    break;
                case QuickShortcut.NewChemicalLog:
                    page = new ChemicalLogPage(null, true, callback);
                    break;
                case QuickShortcut.NewMaintenanceLog:
                    page = new MaintenanceLogPage(null, true, callback);
                    break;
                case QuickShortcut.NewNoteLog:
                    page = new NoteLogPage(null, true, callback);
                    break;
                case QuickShortcut.NewCostLog:
                    page = new CostLogPage(null, true, callback);
                    break;
            }

            if (page != null)
            {
                await App.Instance.NavigateToModal(page);
            }
        }
    }
}
