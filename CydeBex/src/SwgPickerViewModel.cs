/*
 * Lets the user pick a salt water generator model from the shared list in DataClient.Instance,
 * grouped by manufacturer and narrowed by a search text. SwgModelGroups rebuilds the groups from
 * that list on every read. FilteredTypes filters a fresh copy on every read, so raising a change
 * for FilteredTypes is what makes a bound list query again. Setting Filter, running SearchCommand
 * and finishing ReloadSwgTypes all raise that change. The chosen model leaves through
 * CompletedHandler, which CancelCommand invokes with SelectedSwgModel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Forms;
using PoolMath.Data;

namespace CydeBex
{
    public class SwgPickerViewModel : BaseViewModel
    {
        #region Constructor

        public SwgPickerViewModel(Action<SwgModel> completedHandler)
        {
            CompletedHandler = completedHandler;
        }

        /// <summary>
        /// The shared type list is refreshed before the change is raised, so bound views query
        /// again only after the new list is in place.
        /// </summary>
        public async Task ReloadSwgTypes()
        {
            await DataClient.Instance.UpdateSwgTypes(true);

            NotifyPropertiesChanged("Filter", "FilteredTypes");
        }

        #endregion

        #region Public

        public Action<SwgModel> CompletedHandler { get; set; }
        public SwgModel SelectedSwgModel { get; set; }


        public List<SwgModelGroup> SwgModelGroups
        {
            get
            {
                // Groups keep the order in which each manufacturer first appears in SwgTypes, and
                // each read returns a new list.
                return (from t in DataClient.Instance.SwgTypes group t by t.Manufacturer into g select new SwgModelGroup(g.Key, g)).ToList();
            }
        }

        private string filter = string.Empty;
        public string Filter
        {
            get => filter;
            set
            {
                // The filter is stored in lowercase so the Contains checks below ignore case, and
                // the getter returns that lowercase form. Null becomes empty, which turns
                // filtering off.
                filter = value?.ToLowerInvariant() ?? string.Empty;
                NotifyPropertiesChanged("Filter", "FilteredTypes");
            }
        }

        public IEnumerable<SwgModelGroup> FilteredTypes
        {
            get
            {
                // With no filter the groups come back unsorted, while any filtered result is
                // sorted by group name.
                if (string.IsNullOrEmpty(filter))
                {
                    return SwgModelGroups;
                }

                List<SwgModelGroup> tempModels = new List<SwgModelGroup>();
                foreach (SwgModelGroup group in SwgModelGroups.OrderBy(sg => sg.Name))
                {
                    List<SwgModel> tempGroup = new List<SwgModel>();
                    // A group whose name contains the filter is kept whole, in its original order;
                    // for filter "tide", a group named "Blue Tide" keeps all its models. Otherwise
                    // its models are sorted by Model and kept one at a time when the manufacturer
                    // or the model matches.
                    if (group?.Name?.ToLowerInvariant()?.Contains(filter) == true)
                    {
                        tempGroup.AddRange(group);
                    }
                    else
                    {
                        foreach (SwgModel swg in group.OrderBy(gi => gi.Model))
                        {
                            if (swg.Manufacturer?.ToLowerInvariant()?.Contains(filter) == true ||
                                swg.Model?.ToLowerInvariant()?.Contains(filter) == true)
                            {
                                tempGroup.Add(swg);
                            }
                        }
                    }

                    // Groups left with no matching model are dropped rather than shown empty.
                    if (tempGroup.Any())
                    {
                        SwgModelGroup mg = new SwgModelGroup(group.Name, tempGroup);
                        tempModels.Add(mg);
                    }
                }

                return tempModels;
            }
        }

        #endregion

        #region Commands

        private ICommand cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    cancelCommand = new Command(() =>
                    {
                        CompletedHandler?.Invoke(SelectedSwgModel);
                    });
                }

                return cancelCommand;
            }
        }

        private ICommand searchCommand;
        public ICommand SearchCommand
        {
            get
            {
                if (searchCommand == null)
                {
                    searchCommand = new Command(() =>
                    {
                        NotifyPropertiesChanged("Filter", "FilteredTypes");
                    });
                }

                return searchCommand;
            }
        }

        #endregion

        #region Grouping Class

        /// <summary>
        /// A list of models that also carries a Name, so a grouped list view can show one header
        /// per manufacturer.
        /// </summary>
        public class SwgModelGroup : List<SwgModel>
        {
            public SwgModelGroup(string name, IEnumerable<SwgModel> swgModels)
            {
                Name = name;
                AddRange(swgModels);
            }

            public string Name { get; set; }
        }

        #endregion
    }
}
