/*
 * Builds a grouped, filterable list of chemical addition types for a picker and reports the user's
 * choice through a callback. Chemicals builds its groups once from
 * ChemicalTypes.ChemicalAdditionTypes, leaving out hidden entries and grouping by Category, and
 * caches them. Setting Filter stores the text in lowercase and raises change notifications, so
 * bound views read FilteredChemicals again; that getter builds new filtered groups on every read.
 * CancelCommand hands the current selection, or null, to CompletedHandler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using PoolMath;
using static PoolMath.ChemicalTypes;
using Xamarin.Forms;
namespace CydeBex
{
    public class ChemicalPickerViewModel : BaseViewModel
    {
        /// <summary>
        /// Filled on the first read of Chemicals and never reassigned after that, so later changes
        /// to ChemicalAdditionTypes do not show up in this instance.
        /// </summary>
        private List<ChemicalGroup> chemicals;
        private string filter = string.Empty;
        private ICommand cancelCommand;
        private ICommand searchCommand;
        public ChemicalPickerViewModel(Action<ChemicalAdditionType?> completedHandler)

        {
            CompletedHandler = completedHandler;
        }

        public Action<ChemicalAdditionType?> CompletedHandler { get; set; }
        public EnumItem<ChemicalAdditionType> SelectedChemical { get; set; }
        public List<ChemicalGroup> Chemicals
        {
            get
            {
                if (chemicals == null)
                {
                    chemicals = new List<ChemicalGroup>();
                    var groups = ChemicalTypes.ChemicalAdditionTypes
                        .Where(cad => !cad.Hidden)
                        .GroupBy(c => c.Category);
                    foreach (var group in groups)
                    {
                        var chemGroup = new ChemicalGroup { Name = group.Key };
                        chemGroup.AddRange(group);
                        chemicals.Add(chemGroup);
                    }
                }
                return chemicals;
            }
        }

        public string Filter
        {
            get => filter;
            set
            {
                // Stored in lowercase because FilteredChemicals lowercases each group and chemical
                // name before it calls Contains, which makes matching case-insensitive.
                filter = value.ToLowerInvariant();
                NotifyPropertiesChanged(new string[] { "Filter", "FilteredChemicals" });
            }
        }

        public IEnumerable<ChemicalGroup> FilteredChemicals
        {
            get
            {
                // With no filter the cached list itself is returned, so every group and chemical
                // that is not hidden is shown.
                if (string.IsNullOrEmpty(filter))
                    return Chemicals;

                var filtered = new List<ChemicalGroup>();
                foreach (var chemGroup in Chemicals)
                {
                    var items = new List<EnumItem<ChemicalAdditionType>>();
                    // If the group name matches, the whole group is kept. For example, the filter
                    // "acid" keeps every item in a group named "Acids", even items whose own names
                    // lack "acid".
                    if (chemGroup.Name.ToLowerInvariant().Contains(filter))
                    {
                        items.AddRange(chemGroup);
                    }
                    else
                    {
                        foreach (var chem in chemGroup)
                        {
                            if (chem.Name.ToLowerInvariant().Contains(filter))
                                items.Add(chem);
                        }
                    }

                    // Groups with no matching items are dropped. New ChemicalGroup objects are
                    // built so the cached groups in Chemicals are never trimmed.
                    if (items.Any())
                        filtered.Add(new ChemicalGroup { Name = chemGroup.Name }.Then(c => c.AddRange(items)));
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
                        // Passes null when nothing has been selected, because SelectedChemical is
                        // null and the result type is a nullable ChemicalAdditionType.
                        CompletedHandler?.Invoke(SelectedChemical?.Value);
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
                        // views read FilteredChemicals once more.
                        NotifyPropertiesChanged(new string[] { "Filter", "FilteredChemicals" });
                    });
                }
                return searchCommand;
            }
        }

        /// <summary>
        /// A list of chemical items that also carries the group's header Name.
        /// </summary>
        public class ChemicalGroup : List<EnumItem<ChemicalAdditionType>>
        {
            public string Name { get; set; }
        }
    }
}
