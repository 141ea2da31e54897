/*
 * Edits a test log: the constructor records the page opening, builds a view model from its
 * arguments and binds it, and while the page is visible the screen is kept awake.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PoolMath.Data;
using System;

namespace CydeBex
{
    public partial class TestLogPage : ContentPage
    {
        private TestLogViewModel viewModel;

        public TestLogPage(TestLog testLog, bool fromShortcut = false, Action callback = null)
        {
            // The flag passed is true when the log is null or its Id is empty.
            EventService.OpenPage<TestLogPage>(String.IsNullOrEmpty(testLog?.Id));

            viewModel = new TestLogViewModel(testLog, fromShortcut, callback);

            InitializeComponent();
            BindingContext = viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            DisplayService.KeepScreenOn = true;

            // Raises a change for Pool on every appearance so that bindings to it re-read its
            // value.
            viewModel?.NotifyPropertyChanged(nameof(TestLogViewModel.Pool));
        }

        protected override void OnDisappearing()
        {
            DisplayService.KeepScreenOn = false;
            base.OnDisappearing();
        }

        private void Handle_TextChanged(object sender, System.EventArgs e)
        {

        }
    }
}
