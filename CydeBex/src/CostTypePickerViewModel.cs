/*
 * Supplies the cost type picker with cost types grouped by category and filtered by search text,
 * and returns the user's choice through a callback. CostTypeGroups regroups
 * DataClient.Instance.CostTypes on every read, and ReloadCostTypes refreshes that list before
 * telling bound views to read the groups again. Setting Filter stores lowercase text and notifies
 * FilteredCostTypes, which builds new groups on each read. CancelCommand passes SelectedCostType,
 * which may be null, to CompletedHandler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PoolMath;
using PoolMath.Data;
using Xamarin.Forms;

namespace CydeBex
{
    public class CostTypePickerViewModel : BaseViewModel
    {
        private string filter = string.Empty;
        private ICommand cancelCommand;
        private ICommand searchCommand;
        public CostTypePickerViewModel(Action<CostType> completedHandler)
        {
            CompletedHandler = completedHandler;
        }

        public async Task ReloadCostTypes()
        {
            // Notifications are raised only after the update finishes, so views regroup from the
            // refreshed list.
            await DataClient.Instance.UpdateCostTypes(true);
            NotifyPropertiesChanged(new string[] { nameof(Filter), nameof(FilteredCostTypes) });
        }

        public Action<CostType> CompletedHandler { get; set; }
        public CostType SelectedCostType { get; set; }
        public List<CostTypeGroup> CostTypeGroups
        {
            get
            {
                // Not cached: every read builds new groups from the current CostTypes, keeping the
                // order of the source list.
                return DataClient.Instance.CostTypes.GroupBy(t => t.Category).Select(g => new CostTypeGroup(g.Key, g)).ToList();
            }
        }

        public string Filter
        {
            get => filter;
            set
            {
                filter = value.ToLowerInvariant();
                NotifyPropertiesChanged(new string[] { nameof(Filter), nameof(FilteredCostTypes) });
            }
        }

        public IEnumerable<CostTypeGroup> FilteredCostTypes
        {
            get
            {
                // Unfiltered results keep the source order. Filtered results are sorted by group
                // name. Item names are sorted only when items are matched one by one; a group
                // matched by name keeps its original item order.
                if (string.IsNullOrEmpty(filter))
                    return CostTypeGroups;

                var filtered = new List<CostTypeGroup>();
                foreach(var costTypeGroup in CostTypeGroups.OrderBy(g => g.Name))
                {
                    var items = new List<CostType>();
                    if (costTypeGroup.Name.ToLowerInvariant().Contains(filter))
                    {
                        items.AddRange(costTypeGroup);
                    }
                    else
                    {
                        foreach (var costType in costTypeGroup.OrderBy(gi => gi.Name))
                        {
                            if (costType.Name.ToLowerInvariant().Contains(filter))
                                items.Add(costType);
                        }
                    }

                    if (items.Any())
                    {
                        // Rebuilt from Category, so the constructor works out Name again through
                        // Costs.GetCategory.
                        var group = new CostTypeGroup(costTypeGroup.Category, items);
                        filtered.Add(group);
                    }
                        
                }


                return filtered;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    cancelCommand = new Command(() =>
                    {
                        // Passes null when nothing has been selected; the handler in
                        // CostLogViewModel then leaves the log unchanged.
                        CompletedHandler?.Invoke(SelectedCostType);
                    });
                }
                return cancelCommand;
            }
        }

        public ICommand SearchCommand
        {
            get
            {
                if (searchCommand == null)
                {
                    searchCommand = new Command(() =>
                    {
                        // Raises the notifications again without changing the filter, so bound
                        // views read FilteredCostTypes once more.
                        NotifyPropertiesChanged(new string[] { nameof(Filter), nameof(FilteredCostTypes) });
                    });
                }
                return searchCommand;
            }
        }

        /// <summary>
        /// Name is worked out from the category once, in the constructor. Setting Category later
        /// does not update Name.
        /// </summary>
        public class CostTypeGroup : List<CostType>
        {
            public CostTypeGroup(CostTypeCategory category, IEnumerable<CostType> costTypes)
            {
                Category = category;
                Name = Costs.GetCategory(category);
                AddRange(costTypes);
            }
            public string Name { get; set; }
            public CostTypeCategory Category { get; set; }
        }
    }
}
