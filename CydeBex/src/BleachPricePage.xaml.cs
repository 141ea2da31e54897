/*
 * Loads the page's XAML, then creates a view model and makes it the page's binding source.
 */
using Xamarin.Forms;

namespace CydeBex
{
    public partial class BleachPricePage : ContentPage
    {
        BleachPriceViewModel viewModel;

        public BleachPricePage()
        {
            InitializeComponent();

            viewModel = new BleachPriceViewModel();
            BindingContext = viewModel;
        }
    }
}
