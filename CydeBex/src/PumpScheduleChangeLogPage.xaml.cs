/*
 * Shows a pump schedule change log for editing: the constructor reports the page opening, builds a
 * view model from the log and flags, and binds the page to it, while the screen is held awake
 * between appearing and disappearing.
 */
using PoolMath.Data;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PumpScheduleChangeLogPage : ContentPage
    {
        PumpScheduleChangeLogViewModel viewModel;

        public PumpScheduleChangeLogPage(PumpScheduleChangeLog log, bool isOverride = false, bool fromShortcut = false, Action callback = null)
        {
            // The flag is true when the log is null or has no Id, marking a new entry.
            EventService.OpenPage<PumpScheduleChangeLogPage>(string.IsNullOrEmpty(log?.Id));
            viewModel = new PumpScheduleChangeLogViewModel(log, isOverride, fromShortcut, callback);
            InitializeComponent();
            BindingContext = viewModel;
            // The schedule control gets only the view model's Daily part, replacing the page-wide
            // context it would otherwise inherit.
            scheduleCtrl.BindingContext = viewModel.Daily;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Keep the screen awake while the schedule is being edited.
            DisplayService.KeepScreenOn = true;
        }

        protected override void OnDisappearing()
        {
            // Remove the flag so the screen can sleep again.
            DisplayService.KeepScreenOn = false;

            base.OnDisappearing();
        }
    }
}
