/*
 * Hosts a page whose bindings use a view model built around the caller's SwgModel callback, and
 * answers any list selection by running that view model's CancelCommand.
 */
using System;
using PoolMath.Data;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SwgPickerPage : ContentPage
    {
        readonly SwgPickerViewModel viewModel;

        public SwgPickerPage(Action<SwgModel> completedHandler)
        {
            InitializeComponent();

            // The page keeps this same instance as its BindingContext, so the selection handler
            // below acts on the bound view model.
            viewModel = new SwgPickerViewModel(completedHandler);
            BindingContext = viewModel;
        }

        void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The selected item in e is not read here.
            viewModel.CancelCommand.Execute(null);
        }
    }
}
