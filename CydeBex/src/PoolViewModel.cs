using System.Windows.Input;
using PoolMath;
using PoolMath.Data;
using Xamarin.Forms;

namespace CydeBex
{
    /// <summary>
    /// Pool setup (PoolPage, PoolPageAdvanced). Edits a new pool when adding, else a copy of the
    /// current pool, so Cancel leaves the current pool as it was; Save stores it with
    /// DataClient.SavePool and then shows the Overview.
    /// </summary>
    public class PoolViewModel : BaseViewModel
    {
        private ICommand saveCommand;
        private ICommand cancelCommand;
        private ICommand weatherCommand;
        private ICommand advancedCommand;

        public PoolViewModel(INavigation navigation, bool isAdding, bool firstPool)
        {
            Navigation = navigation;
            IsAdding = isAdding;
            FirstPool = firstPool;
            Pool = isAdding ? new Pool() : DataClient.Instance?.CurrentPool?.DeepCopy();
        }

        public INavigation Navigation { get; private set; }

        public bool IsAdding { get; private set; }

        public bool FirstPool { get; private set; }

        public Pool Pool { get; private set; }

        public ChemicalTypes.EnumItem<Units>[] VolumeUnits => ChemicalTypes.VolumeUnits;

        public ChemicalTypes.EnumItem<PoolBuildType>[] PoolBuildTypes => ChemicalTypes.PoolBuildTypes;

        public ChemicalTypes.EnumItem<PoolChemistryType>[] PoolChemistryTypes => ChemicalTypes.PoolChemistryTypes;

        public ChemicalTypes.EnumItem<SanitizerType>[] SanitizerTypes => ChemicalTypes.SanitizerTypes;

        /// <summary>
        /// Names of the Units values, in their order, for the unit system picker.
        /// </summary>
        public string[] UnitSystems { get; } = { "US", "Metric", "Imperial" };

        public int UnitSystemIndex
        {
            get => (int)(Pool?.Units ?? Units.US);
            set => Pool.Units = (Units)value;
        }

        /// <summary>
        /// PoolPage converts the volume when its unit changes and then raises this name.
        /// </summary>
        public long Volume
        {
            get => Pool?.Volume ?? 0;
            set => Pool.Volume = value;
        }

        public bool IsSWG => Pool?.SanitizerType == SanitizerType.SWG;

        public string Zip => Pool?.Zip;

        public string SharingDataText => Pool?.ShareDataOptOut == true
            ? "Your pool's data is not shared."
            : "Your pool's data is shared anonymously to help improve Pool Math.";

        /// <summary>
        /// Turning sharing on gives the pool a share code if it has none yet.
        /// </summary>
        public bool ShareWithCode
        {
            get => Pool?.ShareWithCode ?? false;
            set
            {
                Pool.ShareWithCode = value;
                if (value && string.IsNullOrEmpty(Pool.ShareCode))
                {
                    Pool.GenerateShareCode();
                }
                NotifyPropertiesChanged(nameof(ShareWithCode), nameof(ShareCode));
            }
        }

        public string ShareCode => Pool?.ShareCode;

        public bool AlwaysShowPoolVolume
        {
            get => Pool.AlwaysShowPoolVolume;
            set => Pool.AlwaysShowPoolVolume = value;
        }

        public bool HideIdealRangeAlerts
        {
            get => Pool.HideIdealRangeAlerts;
            set
            {
                Pool.HideIdealRangeAlerts = value;
                NotifyPropertyChanged();
            }
        }

        public bool HideRecommendedRangeAlerts
        {
            get => Pool.HideRecommendedRangeAlerts;
            set => Pool.HideRecommendedRangeAlerts = value;
        }

        public ICommand SaveCommand
        {
            get
            {
                if (saveCommand == null)
                {
                    saveCommand = new AsyncCommand(async () =>
                    {
                        if (string.IsNullOrWhiteSpace(Pool.Name))
                        {
                            await DialogService.DisplayAlert("Pool Name", "Please give your pool a name.", LocalizedStrings.Instance.Ok);
                            return;
                        }

                        Pool savedPool;
                        HudService.ShowHud(LocalizedStrings.Instance.Saving);
                        try
                        {
                            savedPool = await DataClient.Instance.SavePool(Pool);
                        }
                        finally
                        {
                            HudService.Dismiss();
                        }

                        // SavePool logs its failures and returns null; the page stays open.
                        if (savedPool == null)
                        {
                            await DialogService.DisplayGenericNetworkErrorDialog();
                            return;
                        }

                        // SavePool adds a new pool to Pools; an edited one replaces the old copy.
                        DataClient.Instance.Pools.ReplaceItem(savedPool);

                        await Navigation.PopModalAsync();

                        if (IsAdding)
                        {
                            await App.Instance.SwitchPool(savedPool);
                        }
                        App.Instance.ShowOverview();
                    });
                }

                return saveCommand;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    cancelCommand = new AsyncCommand(() => Navigation.PopModalAsync());
                }

                return cancelCommand;
            }
        }

        /// <summary>
        /// The location picker edits this pool without saving it; Save stores it with the rest.
        /// </summary>
        public ICommand WeatherCommand
        {
            get
            {
                if (weatherCommand == null)
                {
                    weatherCommand = new AsyncCommand(() => App.Instance.NavigateToModal(new LocationPickerPage(Pool, false), true));
                }

                return weatherCommand;
            }
        }

        public ICommand AdvancedCommand
        {
            get
            {
                if (advancedCommand == null)
                {
                    advancedCommand = new AsyncCommand(() => Navigation.PushAsync(new PoolPageAdvanced(this)));
                }

                return advancedCommand;
            }
        }
    }
}
