using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace CydeBex.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddLogPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        private AddLogViewModel viewModel;
        private readonly TaskCompletionSource<string> pageClosed = new TaskCompletionSource<string>();

        /// <summary>
        /// Completes with "Cancel" once the popup has closed: a chosen menu item has opened its
        /// log editor itself by then, so the caller has nothing left to open.
        /// </summary>
        public Task<string> PageClosedTask => pageClosed.Task;

        public AddLogPage()
        {
            InitializeComponent();
            // The view model gets this popup's Navigation so its commands can navigate from it.
            viewModel = new AddLogViewModel(this.Navigation);
            // MenuItems and CancelCommand in the XAML resolve against this view model, so it must
            // be set here.
            this.BindingContext = viewModel;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            pageClosed.TrySetResult("Cancel");
        }
    }
}
