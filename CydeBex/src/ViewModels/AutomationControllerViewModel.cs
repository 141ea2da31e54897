/*
 * Talks to a pool automation controller over HTTP GET requests and exposes its state for binding.
 * The constructor loads the controller address from a saved preference, and only
 * SaveControllerAddress writes it back. UpdateController sends one request for each change asked
 * for, through SendToController, which builds the full URL and turns any failure into null. The
 * last reply sets Temperature and ControllerConnected. Replies are JSON, read into
 * AutomationControllerResponse.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using PoolMath;
using PoolMath.Data;
using Xamarin.Forms;

namespace CydeBex.ViewModels
{
    public class AutomationControllerViewModel : BaseViewModel
    {
        public AutomationControllerViewModel()
        {
            // Defaults to empty when no address has been saved, which UpdateController treats as a
            // missing controller.
            ControllerAddress = SimplePreference.Get("AUTOMATION_CONTROLLER_ADDRESS", string.Empty);
        }

        #region Public

        public async Task FindController()
        {
            string controllerAddress = null;

            HudService.ShowHud("Finding Controller...");

            HudService.Dismiss();

            if (string.IsNullOrEmpty(controllerAddress))
            {
                await DialogService.DisplayAlert("No Controller Found", "Make sure your controller is connected to your network", "OK");
            }
        }

        public void SaveControllerAddress()
        {
            // Stores whatever is in ControllerAddress, including an empty string.
            SimplePreference.Set("AUTOMATION_CONTROLLER_ADDRESS", ControllerAddress);
        }

        #endregion

        #region Binding

        string controllerAddress;
        public string ControllerAddress
        {
            get => controllerAddress;
            set
            {
                controllerAddress = value;
                NotifyPropertiesChanged(nameof(ControllerAddress));
            }
        }

        public double Temperature { get; set; }

        public bool IsUpdatingFromInfo { get; set; }

        bool controllerConnected;
        public bool ControllerConnected
        {
            get => controllerConnected;
            set
            {
                controllerConnected = value;
                NotifyPropertyChanged(nameof(ControllerConnected));
            }
        }

        #endregion

        #region Commands

        private ICommand findControllerCommand;
        public ICommand FindControllerCommand
        {
            get
            {
                if (findControllerCommand == null)
                {
                    findControllerCommand = new AsyncCommand(async () =>
                    {
                        await FindController();
                    });
                }

                return findControllerCommand;
            }
        }

        #endregion

        #region Helper

        /// <summary>
        /// Arguments left at -1, or outside their range, are skipped, so callers pass only what
        /// they want to change.
        /// </summary>
        public async Task<AutomationControllerResponse> UpdateController(bool info = false, int heater = -1, int pumpMode = -1, int pumpProgram = -1, int swgPercent = -1)
        {
            // An empty address stops here with an alert and marks the controller as disconnected,
            // before any client is created.
            if (string.IsNullOrEmpty(ControllerAddress))
            {
                await DialogService.DisplayAlert("Controller Missing", "Please make sure the Controller address is valid!", "OK");
                ControllerConnected = false;
                return null;
            }

            // A new client is made on each call and disposed at its end; BaseAddress is set only
            // when the address parses as absolute, and SendToController builds a full URI either
            // way.
            using HttpClient http = new HttpClient();
            if (Uri.TryCreate(ControllerAddress, UriKind.Absolute, out Uri baseAddress))
            {
                http.BaseAddress = baseAddress;
            }

            AutomationControllerResponse response = null;
            // Allowed values are 0 to 2 for heater, 0 to 1 for pump mode, 0 to 3 for pump program
            // and 0 to 100 for SWG percent. Requests go out one after another in that order, with
            // info last.
            if (heater >= 0 && heater <= 2)
            {
                // Turn heater on/off
                response = await SendToController(http, $"/heater?state={heater}");
            }
            if (pumpMode >= 0 && pumpMode <= 1)
            {
                // Update pump mode
                response = await SendToController(http, $"/pump?mode={pumpMode}");
            }
            if (pumpProgram >= 0 && pumpProgram <= 3)
            {
                // Update pump program
                response = await SendToController(http, $"/pump?program={pumpProgram}");
            }
            if (swgPercent >= 0 && swgPercent <= 100)
            {
                // Update SWG percent
                response = await SendToController(http, $"/swg?percent={swgPercent}");
            }
            // Because response is overwritten each time, only the last reply is kept.
            // UpdateController(true, swgPercent: 50) sends /swg?percent=50 then /info and returns
            // the info reply. A later request that fails leaves null, even if earlier ones worked.
            if (info)
            {
                response = await SendToController(http, "/info");
            }

            // If no request was sent or the last one failed, Temperature drops to 0 and
            // ControllerConnected to false.
            Temperature = response?.CurrentTemp ?? 0;
            NotifyPropertiesChanged(nameof(Temperature));
            ControllerConnected = response != null;

            return response;
        }

        /// <summary>
        /// Returns null instead of throwing, so callers need only a null check.
        /// </summary>
        private async Task<AutomationControllerResponse> SendToController(HttpClient http, string url)
        {
            try
            {
                string updateAddress = ControllerAddress;
                // Prepend http:// if not there
                if (string.IsNullOrEmpty(updateAddress))
                {
                    return null;
                }
                if (!updateAddress.StartsWith("http://") && !updateAddress.StartsWith("https://"))
                {
                    updateAddress = "http://" + updateAddress;
                }
                updateAddress = updateAddress.TrimEnd('/');

                Uri fullUri = new Uri(updateAddress + url);

                // GetStringAsync throws on a non-success status code, which lands in the catch
                // along with network and JSON errors.
                return JsonConvert.DeserializeObject<AutomationControllerResponse>(await http.GetStringAsync(fullUri));
            }
            catch (Exception e)
            {
                // Errors are only written to the console; the caller sees null.
                Console.WriteLine(e);
            }

            return null;
        }

        #endregion

        #region JSON Classes

        /// <summary>
        /// Maps the controller's camelCase JSON keys to properties; any key missing from a reply
        /// leaves its property at the default value.
        /// </summary>
        public class AutomationControllerResponse
        {
            [JsonProperty("heaterState")]
            public short HeaterState { get; set; }

            [JsonProperty("heaterTemp")]
            public double HeaterTemp { get; set; }

            [JsonProperty("systemMode")]
            public short SystemMode { get; set; }

            [JsonProperty("pumpProgram")]
            public short PumpProgram { get; set; }

            [JsonProperty("swgPercent")]
            public short SwgPercent { get; set; }

            [JsonProperty("swgCycleTimeOn")]
            public short SwgCycleTimeOn { get; set; }

            [JsonProperty("swgCycleTime")]
            public short SwgCycleTime { get; set; }

            [JsonProperty("currentTemp")]
            public double CurrentTemp { get; set; }

            [JsonProperty("poolMathUserId")]
            public string PoolMathUserId { get; set; }

            [JsonProperty("currentMinOfDay")]
            public int CurrentMinOfDay { get; set; }

            [JsonProperty("schedules")]
            public Schedule[] Schedules { get; set; }
        }

        /// <summary>
        /// One entry of Schedules, with the same heater, pump program and SWG fields as the
        /// top-level reply.
        /// </summary>
        public class Schedule 
        {
            [JsonProperty("heaterState")]
            public short HeaterState { get; set; }

            [JsonProperty("heaterTemp")]
            public double HeaterTemp { get; set; }

            [JsonProperty("pumpProgram")]
            public short PumpProgram { get; set; }

            [JsonProperty("swgPercent")]
            public short SwgPercent { get; set; }
        }

        #endregion
    }
}
