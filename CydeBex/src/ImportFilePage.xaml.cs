/*
 * Builds a page whose XAML bindings resolve against an import view model created from the stream
 * passed in.
 */
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImportFilePage : ContentPage
    {
        private ImportFileViewModel viewModel;

        public ImportFilePage(Stream filestream)
        {
            // Loads the XAML-defined controls before the binding context is set.
            InitializeComponent();
            this.viewModel = new ImportFileViewModel(filestream);
            this.BindingContext = this.viewModel;
        }
    }
}
