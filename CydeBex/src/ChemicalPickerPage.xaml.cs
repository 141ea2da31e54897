using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PoolMath;

namespace CydeBex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChemicalPickerPage : ContentPage
    {
        /// <summary>
        /// Kept so the selection handler can reach the view model's commands.
        /// </summary>
        ChemicalPickerViewModel viewModel;

        public ChemicalPickerPage(Action<ChemicalAdditionType?> completedHandler)
        {
            InitializeComponent();

            viewModel = new ChemicalPickerViewModel(completedHandler);
            // Binding the view model lets the XAML bindings resolve against it.
            BindingContext = viewModel;
        }

        void Handle_ItemSelected(object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            // Any selection runs CancelCommand with a null parameter; the selected item itself is
            // not passed on.
            viewModel.CancelCommand.Execute(null);
        }
    }
}
