/*
 * Shows a cost type picker whose view model wraps the caller's completion callback and serves as
 * the page's binding source.
 */
using System;
using Xamarin.Forms;


using PoolMath.Data;

namespace CydeBex
{
    public partial class CostTypePickerPage : ContentPage
    {
        CostTypePickerViewModel viewModel;

        public CostTypePickerPage(Action<CostType> completedHandler)
        {
            this.InitializeComponent();

            viewModel = new CostTypePickerViewModel(completedHandler);

            this.BindingContext = viewModel;
        }

        void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Any item selection runs the view model's cancel command, passing no parameter.
            viewModel.CancelCommand.Execute(null);
        }
    }
}
