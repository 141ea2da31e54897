/*
 * Settings screen that reports its opening through EventService, builds its XAML layout, then
 * binds a new SettingsViewModel as its data context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        private SettingsViewModel viewModel;

        public SettingsPage()
        {
            EventService.OpenPage<SettingsPage>(false);

            InitializeComponent();

            this.viewModel = new SettingsViewModel();

            // Bindings declared in the XAML resolve against this view model once it becomes the
            // context.
            this.BindingContext = viewModel;


        }



    }
}
