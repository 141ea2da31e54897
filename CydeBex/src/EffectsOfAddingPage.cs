/*
 * Builds the page's view model, loads SwgPercent and SwgTime from stored preferences, and makes it
 * the page's binding context.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class EffectsOfAddingPage : ContentPage
    {
        EffectsOfAddingViewModel viewModel;
        BindablePicker chemUnits;
        Repeater MainRepeater;
        public EffectsOfAddingPage ()
		{
			InitializeComponent ();
            viewModel = new EffectsOfAddingViewModel();
            // Any exception while reading preferences is swallowed, so the page still opens with
            // these values left as the view model set them.
            try
            {
                viewModel.SwgPercent = SimplePreference.Get("SwgCellPercent", (double?)null);
                viewModel.SwgTime = SimplePreference.Get("SwgRunTime", (double?)null);
            }
            catch { }
            BindingContext = viewModel;
        }
    }
}
