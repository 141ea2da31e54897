using System;

using Xamarin.Forms;

using Humanizer;
using PoolMath;
using PoolMath.Data;
using CydeBex.Services;

namespace CydeBex
{
    public partial class ChemicalLogPage : ContentPage
    {
        private ChemicalLogViewModel viewModel;
        private ICacheProvider cacheProvider;
        /// <summary>
        /// Page for adding or editing a chemical log entry. For a new SWG addition, the generator
        /// cell percent and pump hours are prefilled from saved preferences when SWG is picked.
        /// Those values are saved back when the page closes.
        /// </summary>
        public ChemicalLogPage(ChemicalLog log = null, bool fromShortcut = false, Action callback = null)
        {
            cacheProvider = DependencyService.Get<ICacheProvider>();
            EventService.OpenPage<ChemicalLogPage>(string.IsNullOrEmpty(log?.Id));
            viewModel = new ChemicalLogViewModel(log, fromShortcut, callback);

            // Once a chemical is picked, focus moves to the amount entry. This is posted to the
            // main thread because the handler may be called from elsewhere.
            viewModel.ChemicalPickedHandler = obj =>
            {
                // Edits keep their stored values. Only new SWG additions take the remembered
                // generator settings, and only where the current value is null or negative.
                if (!viewModel.IsEditing && viewModel.IsSWG)
                {
                    try
                    {
                        if (viewModel.SwgPercent == null || viewModel.SwgPercent < 0)
                            viewModel.SwgPercent = SimplePreference.Get("SwgCellPercent", (double?)null);
                        if (viewModel.SwgTime == null || viewModel.SwgTime < 0)
                            viewModel.SwgTime = SimplePreference.Get("SwgRunTime", (double?)null);
                    }
                    catch { }
                    viewModel.NotifyPropertiesChanged(nameof(viewModel.SwgPercent), nameof(viewModel.SwgTime));
                }
                Device.BeginInvokeOnMainThread(() => entryAmount.Focus());
            };
            InitializeComponent();
            BindingContext = viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            DisplayService.KeepScreenOn = true;
            viewModel?.NotifyPropertyChanged(nameof(viewModel.Pool));
        }

        protected override void OnDisappearing()
        {
            DisplayService.KeepScreenOn = false;
            base.OnDisappearing();
            // Values from an edited log or another chemical are never saved as the new defaults.
            // Null fields leave the stored preference as it is.
            if (!viewModel.IsEditing && viewModel.IsSWG)
            {
                try
                {
                    if (viewModel.SwgPercent != null)
                        SimplePreference.Set("SwgCellPercent", viewModel.SwgPercent);
                    if (viewModel.SwgTime != null)
                        SimplePreference.Set("SwgRunTime", viewModel.SwgTime);
                }
                catch { }
            }
        }
    }
}
