/*
 * Base for the app's view models. It raises property-change events for one named property or for
 * several at once, and it lazily builds async commands into a caller's backing field. It also runs
 * the shared add-log flow: show a popup of log kinds and wait for it to close. Then, when a pool
 * is selected, it builds the matching editor page and log-type key, asks the subscription check
 * whether another log of that type may be added, and opens the editor modally only if allowed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PoolMath;
using PoolMath.Data;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace CydeBex
{
    public abstract class BaseViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// CallerMemberName fills propertyName with the calling member's name, so a property setter
        /// can call this with no argument.
        /// </summary>
        public void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises one event per name, in the order given, for setters whose change also alters
        /// derived properties.
        /// </summary>
        public void NotifyPropertiesChanged(params string[] propertyNames)
        {
            foreach (var name in propertyNames)
            {
                this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Creates the command only while the field is still null and stores it through ref, so
        /// repeated getter calls return the same instance.
        /// </summary>
        protected ICommand BuildCommand(ref ICommand command, Func<object, Task> handler)
        {
            if (command == null)
            {
                command = new AsyncCommand(handler);
            }

            return command;
        }

        public async Task AddNewLog()
        {
            var addLogPage = new Pages.AddLogPage();
            await PopupNavigation.Instance.PushAsync(addLogPage, true);
            // The popup's menu items open the chosen log editor themselves; the popup reports
            // "Cancel" once it has closed.
            var result = await addLogPage.PageClosedTask;

            // Returns with no effect when the popup was cancelled or no pool is currently
            // selected.
            if (result == "Cancel")
            {
                return;
            }

            if (DataClient.Instance.CurrentPool == null)
            {
                return;
            }

            Page? logpage = null;
            string logType = null;
            // Each popup label maps to an editor page and to the log-type key the subscription
            // check counts against; any other label leaves both null.
            switch (result)
            {
                case "Test Results":
                    logpage = new TestLogPage(null, false, null);
                    logType = "testlog";
                    break;

                case "Chemical Additions":
                    logpage = new ChemicalLogPage(null, false, null);
                    logType = "chemlog";
                    break;

                case "Maintenance":
                    logpage = new MaintenanceLogPage(null, false, null);
                    logType = "maintlog";
                    break;

                case "Notes":
                    logpage = new NoteLogPage(null, false, null);
                    logType = "notelog";
                    break;

                case "Pump Schedule Change":
                    logpage = new PumpScheduleChangeLogPage(null, false, false, null);
                    logType = "pumpschedule";
                    break;

                case "Expenses":
                    logpage = new CostLogPage(null, false, null);
                    logType = "costlog";
                    break;
            }

            // The limit is checked after the page is built but before it is shown, so a refusal
            // simply drops the page.
            if (!await SubscriptionHelper.MayAddLog(DataClient.Instance.Logs, logType))
            {
                return;
            }

            if (logpage != null)
            {
                await App.Instance.NavigateToModal(logpage);
            }
        }
    }
}
