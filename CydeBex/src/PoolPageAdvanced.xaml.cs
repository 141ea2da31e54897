/*
 * Displays a page built from compiled XAML, whose bindings read from a view model supplied by the
 * caller.
 */
using PoolMath;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace CydeBex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PoolPageAdvanced : ContentPage
    {
        public PoolPageAdvanced(PoolViewModel viewModel)
        {
            InitializeComponent();
            // Assigned after InitializeComponent, so the XAML's bindings resolve against this view
            // model.
            BindingContext = viewModel;
        }
    }
}
