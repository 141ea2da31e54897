/*
 * Loads the page's XAML, then binds it to a view model that receives the page's navigation.
 */
using CydeBex.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BackupPage : ContentPage
    {
        BackupViewModel viewModel;
        public BackupPage()
        {
            InitializeComponent();
            viewModel = new BackupViewModel(Navigation);
            // Set after InitializeComponent so the loaded XAML bindings resolve against this view
            // model.
            BindingContext = viewModel;

        }

    }
}
