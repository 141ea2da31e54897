/*
 * Code-behind for a page that reads and sets a controller's heater mode, pump program and SWG
 * percentage through AutomationControllerViewModel, which also serves as the binding context.
 * Every path into the controller goes through viewModel.UpdateController under a HUD that is
 * dismissed in a finally block, and the returned state is painted back onto the heater and pump
 * buttons and the slider. The page refreshes from the controller when it appears and whenever
 * ControllerAddress changes. IsUpdatingFromInfo is raised while returned values are written to the
 * slider, and the drag handler returns early while it is set.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AutomationControllerPage : ContentPage
	{
        ViewModels.AutomationControllerViewModel viewModel = null;

        /// <summary>
        /// Array position is the controller value: HeaterState and PumpProgram index these arrays
        /// directly, so the order must match the numbers the click handlers send.
        /// </summary>
        Button[] heaterButtons;
        Button[] pumpButtons;

        public AutomationControllerPage ()
		{
            InitializeComponent();

            // Built after InitializeComponent, because the named buttons only exist once the XAML
            // is loaded.
            heaterButtons = new Button[] { buttonHeaterOff, buttonHeaterPool, buttonHeaterSpa };
            pumpButtons = new Button[] { buttonPumpOff, buttonPump1, buttonPump2, buttonPump3 };

            viewModel = new ViewModels.AutomationControllerViewModel();
            BindingContext = viewModel;
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        async void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The state is refreshed against the new address before it is saved, so if the refresh
            // throws, the save is not reached.
            if (e.PropertyName == nameof(ViewModels.AutomationControllerViewModel.ControllerAddress))
            {
                await UpdateButtonStates();
                viewModel.SaveControllerAddress();
            }
        }

        /// <summary>
        /// Runs on every appearance, not just the first, so the page re-reads the controller each
        /// time it is shown.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await UpdateButtonStates();
        }

        async System.Threading.Tasks.Task UpdateButtonStates()
        {
            // With no address there is nothing to query: no HUD is shown and the page is left
            // unchanged.
            if (!string.IsNullOrEmpty(viewModel.ControllerAddress))
            {
                HudService.ShowHud("Updating...");
                try
                {
                    // Get state
                    var r = await viewModel.UpdateController(true, -1, -1, -1, -1);
                    // A null result leaves every button and the slider as they were.
                    if (r != null)
                    {
                        viewModel.IsUpdatingFromInfo = true;
                        await Device.InvokeOnMainThreadAsync(() =>
                        {
                            // Every button is reset first, as UpdateControllerHeater and
                            // UpdateControllerPump do, so only the reported states are highlighted.
                            foreach (Button b in heaterButtons)
                                b.SetDynamicResource(VisualElement.BackgroundColorProperty, "SaltAccentColor");
                            foreach (Button b in pumpButtons)
                                b.SetDynamicResource(VisualElement.BackgroundColorProperty, "SaltAccentColor");

                            // A negative state leaves all buttons in the reset colour; e.g.
                            // HeaterState 1 highlights heaterButtons[1], buttonHeaterPool.
                            if (r.HeaterState >= 0)
                                heaterButtons[r.HeaterState].BackgroundColor = StyleHelper.Accent;

                            if (r.PumpProgram >= 0)
                                pumpButtons[r.PumpProgram].BackgroundColor = StyleHelper.Accent;

                            sliderSwgPercent.Value = r.SwgPercent;
                            labelSwgPercent.Text = $"{r.SwgPercent} %";
                        });
                        viewModel.IsUpdatingFromInfo = false;
                    }
                }
                finally
                {
                    HudService.Dismiss();
                }
            }
        }

        /// <summary>
        /// Sends only the percentage, passing -1 in the other numeric positions, then shows the
        /// value the controller reports, which may differ from the one sent.
        /// </summary>
        async System.Threading.Tasks.Task UpdateSwg(int percent)
        {

            HudService.ShowHud("Updating...");
            try
            {
                // Update!
                var r = await viewModel.UpdateController(false, -1, -1, -1, percent);
                if (r != null)
                {
                    viewModel.IsUpdatingFromInfo = true;

                    sliderSwgPercent.Value = r.SwgPercent;
                    labelSwgPercent.Text = $"{r.SwgPercent} %";

                    viewModel.IsUpdatingFromInfo = false;
                }
            }
            finally
            {
                HudService.Dismiss();
            }
        }

        /// <summary>
        /// Heater modes 0, 1 and 2 come from the Off, Pool and Spa handlers; the button highlighted
        /// is the one matching the returned HeaterState, not the mode requested.
        /// </summary>
        async System.Threading.Tasks.Task UpdateControllerHeater(int mode)
        {

            HudService.ShowHud("Updating...");
            try
            {
                // Update!
                var r = await viewModel.UpdateController(false, mode, -1, -1, -1);
                if (r != null)
                {
                    foreach (Button b in heaterButtons)
                        b.SetDynamicResource(VisualElement.BackgroundColorProperty, "SaltAccentColor");
                    if (r.HeaterState >= 0)
                        heaterButtons[r.HeaterState].SetDynamicResource(VisualElement.BackgroundColorProperty, "Accent");
                }
            }
            finally
            {
                HudService.Dismiss();
            }
        }
        /// <summary>
        /// Pump program 0 to 3 comes from the Off, Pump1, Pump2 and Pump3 handlers; e.g.
        /// ButtonPump2 sends 2, and if PumpProgram comes back as 2, pumpButtons[2] (buttonPump2) is
        /// highlighted.
        /// </summary>
        async System.Threading.Tasks.Task UpdateControllerPump(int program)
        {

            HudService.ShowHud("Updating...");
            try
            {
                // Update
                var r = await viewModel.UpdateController(false, -1, -1, program, -1);
                if (r != null)
                {
                    foreach (Button b in pumpButtons)
                        b.SetDynamicResource(VisualElement.BackgroundColorProperty, "SaltAccentColor");
                    if (r.PumpProgram >= 0)
                        pumpButtons[r.PumpProgram].SetDynamicResource(VisualElement.BackgroundColorProperty, "Accent");

                }
            }
            finally
            {
                HudService.Dismiss();
            }
        }

        async void ButtonHeaterOff_Clicked(object sender, System.EventArgs e)
        {
            await UpdateControllerHeater(0);
        }

        async void ButtonHeaterPool_Clicked(object sender, System.EventArgs e)
        {
            await UpdateControllerHeater(1);
        }

        async void ButtonHeaterSpa_Clicked(object sender, System.EventArgs e)
        {
            await UpdateControllerHeater(2);
        }

        async void ButtonPumpOff_Clicked(object sender, System.EventArgs e)
        {
            await UpdateControllerPump(0);
        }

        async void ButtonPump1_Clicked(object sender, System.EventArgs e)
        {
            await UpdateControllerPump(1);
        }

        async void ButtonPump2_Clicked(object sender, System.EventArgs e)
        {
            await UpdateControllerPump(2);
        }

        async void ButtonPump3_Clicked(object sender, System.EventArgs e)
        {
            await UpdateControllerPump(3);
        }

        /// <summary>
        /// Only the label follows the slider while it moves; the controller is contacted at
        /// DragCompleted. The cast truncates, so 42.7 shows as 42 %.
        /// </summary>
        async void SliderSwgPercent_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            var percent = (int) e.NewValue;
            labelSwgPercent.Text = $"{percent} %";
        }

        void HumbleEntry_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        void HumbleEntry_Unfocused(object sender, FocusEventArgs e)
        {

        }

        async void SliderSwgPercent_DragCompleted(object sender, System.EventArgs e)
        {
            // Skips sending while the page is writing controller values into the slider.
            if (viewModel.IsUpdatingFromInfo)
                return;

            var percent = (int)sliderSwgPercent.Value;
            // Values outside 0 to 100 are ignored and nothing is sent.
            if (percent >= 0 && percent <= 100)
            {
                labelSwgPercent.Text = $"{percent} %";
                await UpdateSwg(percent);
            }
        }
    }
}
