/*
 * Presents a popup menu of five log kinds, each an AddLogMenuItem that pairs display text and an
 * icon with a log type and a page factory. Tapping an item runs its AddLogCommand, which asks
 * SubscriptionHelper whether another log of that type may be added, then closes the popup and
 * opens that item's page modally. CancelCommand only closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using PoolMath.Data;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Page = Xamarin.Forms.Page;

namespace CydeBex
{
    public class AddLogViewModel : BaseViewModel
    {
        /// <summary>
        /// Id and LogType differ for several entries (for example "expense" against "costlog");
        /// only LogType is passed to the subscription limit check.
        /// </summary>
        public List<AddLogMenuItem> MenuItems { get; set; } = new List<AddLogMenuItem>
        {
            new AddLogMenuItem
            {
                Id = "notelog",
                Name = "Add a Note",
                IconSource = ImageSource.FromFile("timelinenote.png"),
                LogType = "notelog",
                GetLogPage = () => new NoteLogPage()
            },
            new AddLogMenuItem
            {
                Id = "expense",
                Name = "Track an Expense",
                IconSource = ImageSource.FromFile("timelinedollar.png"),
                LogType = "costlog",
                GetLogPage = () => new CostLogPage()
            },
            new AddLogMenuItem
            {
                Id = "maint",
                Name = "Perform Maintenance",
                IconSource = ImageSource.FromFile("timelinefilter.png"),
                LogType = "maintlog",
                GetLogPage = () => new MaintenanceLogPage()
            },
            new AddLogMenuItem
            {
                Id = "chem",
                Name = "Add Chemicals",
                IconSource = ImageSource.FromFile("timelinechemicals.png"),
                LogType = "chemlog",
                GetLogPage = () => new ChemicalLogPage()
            },
            new AddLogMenuItem
            {
                Id = "test",
                Name = "Log Test Results",
                IconSource = ImageSource.FromFile("timelineplus.png"),
                LogType = "testlog",
                GetLogPage = () => new TestLogPage()
            },
        };

        public AddLogViewModel(INavigation navigation)
        {
            Navigation = navigation;
        }

        public INavigation Navigation { get; }

        /// <summary>
        /// The getter builds a new AsyncCommand on each read; it pops the current popup page and
        /// does nothing else.
        /// </summary>
        public ICommand CancelCommand => new AsyncCommand(async () =>
        {
            await PopupNavigation.Instance.PopAsync();
        });
    }

    public class AddLogMenuItem
    {
        public string Id { get; set; }
        public ImageSource IconSource { get; set; }
        public string Name { get; set; }
        public string LogType { get; set; }
        public Func<Page> GetLogPage { get; set; }
        public ICommand AddLogCommand => new AsyncCommand(async () =>
        {
            // allow non-sub users to create one of each log type
            // only provide a maximum/limit of logs for non-sub users
            if (!await SubscriptionHelper.MayAddLog(DataClient.Instance.Logs, LogType))
            {
                // When MayAddLog refuses, the command stops here: no page is built and the popup
                // stays open.
                return;
            }

            var page = GetLogPage();
            if (page == null) return;

            // The popup is popped before the modal is pushed, so the menu does not stay over the
            // new page; a null page from the factory leaves the popup open.
            await PopupNavigation.Instance.PopAsync();
            await App.Instance.NavigateToModal(page);
        });
    }
}
