/*
 * Page for a cost log: it builds a CostLogViewModel from the given log, binds to it, and keeps the
 * screen on only while the page is showing.
 */
using PoolMath;
using PoolMath.Data;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex
{
    public partial class CostLogPage : ContentPage
    {
        private CostLogViewModel viewModel;

        public CostLogPage(CostLog log = null, bool fromShortcut = false, Action callback = null)
        {
            // The flag is true when no log is passed or its Id is empty.
            EventService.OpenPage<CostLogPage>(string.IsNullOrEmpty(log?.Id));

            this.viewModel = new CostLogViewModel(log, fromShortcut, callback);
            // After a cost type is picked, the change is raised for CostTypeDescription so bound
            // text refreshes.
            this.viewModel.CostTypePickedHandler = (v) => this.viewModel.NotifyPropertyChanged(nameof(this.viewModel.CostTypeDescription));

            InitializeComponent();
            this.BindingContext = viewModel;
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            DisplayService.KeepScreenOn = true;
            // Raised on every appearance so bindings re-read Pool.
            this.viewModel?.NotifyPropertyChanged(nameof(this.viewModel.Pool));
        }

        protected override void OnDisappearing()
        {
            DisplayService.KeepScreenOn = false;
            base.OnDisappearing();
        }
    }
}
