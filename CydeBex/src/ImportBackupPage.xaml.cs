/*
 * Builds a XAML page whose bindings resolve against a view model created from the stream passed to
 * the constructor.
 */
using System.IO;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImportBackupPage : ContentPage
    {
        ImportBackupViewModel viewModel;

        public ImportBackupPage(Stream filestream)
        {
            InitializeComponent();

            // The stream goes straight to the view model; the page only keeps this reference.
            viewModel = new ImportBackupViewModel(filestream);
            BindingContext = viewModel;

        } // ImportBackupPage

    } // ImportBackupPage
}
