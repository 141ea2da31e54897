/*
 * Lets the user edit or add a pool on a page bound to a PoolViewModel built in the constructor. In
 * first-pool mode the page hides several cards, removes a toolbar item, shows a one-time alert and
 * blocks the back button until a current pool exists. A change in the volume-unit picker converts
 * the stored volume using prevVolumeUnits, which tracks the unit the volume is currently in. The
 * data-sharing button opens a modal privacy page whose callback writes the choice back to the
 * pool.
 */
using PoolMath;
using System;
using CydeBex.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex
{
    public partial class PoolPage : ContentPage, IDisposable
    {
        PoolViewModel viewModel;
        /// <summary>
        /// The handler reads the new unit from the pool, so this field must hold the previous one
        /// to serve as the conversion's source unit.
        /// </summary>
        Units prevVolumeUnits;

        public PoolPage(bool isAdding = false, bool firstPool = false)
        {
            EventService.OpenPage<PoolPage>(isAdding);
            if (Device.RuntimePlatform == Device.iOS)
            {
                Icon = (FileImageSource)ImageSource.FromFile("config.png");
            }
            this.FirstPool = firstPool;
            this.IsAdding = isAdding;

            InitializeComponent();

            viewModel = new PoolViewModel(Navigation, isAdding, firstPool);

            // With no pool, this falls back to default(Units).
            prevVolumeUnits = viewModel.Pool?.PoolVolumeUnit ?? default(Units);
            BindingContext = viewModel;

            if (this.FirstPool)
            {
                cardContact.IsVisible = false;
                cardNotes.IsVisible = false;
                gridShareCode.IsVisible = false;
                // Removes the second toolbar item by position, so reordering the toolbar items in
                // XAML changes which one is removed.
                ToolbarItems.RemoveAt(1);
            }
            cardWeather.IsVisible = true;
        }

        public bool ScrollToWeather { get; set; }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // OnAppearing runs on every reappearance, for example after a modal closes, so this
            // flag limits the alert to once per page instance.
            if (FirstPool && !displayedFirstPoolMessage)
            {
                displayedFirstPoolMessage = true;
                await DisplayAlert("Configure a Pool!", "Looks like you don't have any Pools configured\n\n Let's set a Pool up now!...", "Let's do it!");
            }

            viewModel.NotifyPropertyChanged("Zip");
        }

        bool displayedFirstPoolMessage;
        DataPrivacyPage dataPrivacyPage;

        public bool IsAdding { get; private set; }

        public bool FirstPool { get; private set; }

        void PoolChemistryType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (poolChemistryTypePicker.SelectedItem == null)
                return;

            // Don't do anything right now.
        }

        public void Dispose()
        {
        }

        void VolumeUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A volume of 0 is skipped because it needs no conversion. For example, a converted
            // value of 37854.4 is stored as 37854.
            if (viewModel != null && viewModel.Pool != null && viewModel.Pool.Volume > 0 && viewModel.Pool.PoolVolumeUnit != prevVolumeUnits)
            {
                var converted = Calculator.ConvertVolume(viewModel.Pool.Volume, prevVolumeUnits, viewModel.Pool.PoolVolumeUnit);
                // Rounded to the nearest whole unit, so converting back and forth does not drift
                // downward.
                viewModel.Pool.Volume = (long)Math.Round(converted);
                viewModel.NotifyPropertyChanged("Volume");
            }
            // Advanced on every unit change, a volume of 0 included, so the next conversion starts
            // from the unit the volume was entered in.
            if (viewModel?.Pool != null)
            {
                prevVolumeUnits = viewModel.Pool.PoolVolumeUnit;
            }
        }

        void ChemistryType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Raised so that bindings depending on IsSWG re-read it after the chemistry type
            // changes.
            viewModel?.NotifyPropertyChanged("IsSWG");
        }

        protected override bool OnBackButtonPressed()
        {
            if (this.FirstPool)
            {
                if (DataClient.Instance?.CurrentPool == null)
                {
                    // Returning true consumes the back press, so a first-pool page cannot be left
                    // until DataClient has a current pool.
                    return true;
                }
            }
            return base.OnBackButtonPressed();
        }

        async void Handle_SharingDataClicked(object sender, EventArgs e)
        {
            // The privacy page takes "sharing on", which is the inverse of the pool's opt-out
            // flag. Its callback inverts the value back and refreshes SharingDataText.
            dataPrivacyPage = new DataPrivacyPage(!viewModel.Pool.ShareDataOptOut, shareData =>
            {
                viewModel.Pool.ShareDataOptOut = !shareData;
                viewModel.NotifyPropertyChanged("SharingDataText");
            });

            // Show it
            await App.Instance.NavigateToModal(dataPrivacyPage, true, null, false);
        }
    }
}
