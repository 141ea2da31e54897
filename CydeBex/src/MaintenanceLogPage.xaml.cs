/*
 * Builds a page that edits a maintenance log through a view model made from the given log,
 * shortcut flag and callback. Before saving, blank flow rate, pressure and SWG cell percent
 * entries set those values to null. While the page is shown, the screen is kept on.
 */
using System;
using PoolMath.Data;
using Xamarin.Forms;

namespace CydeBex
{
	public partial class MaintenanceLogPage : ContentPage
	{
		private MaintenanceLogViewModel viewModel;

		public MaintenanceLogPage(MaintenanceLog log = null, bool fromShortcut = false, Action callback = null)
		{
			// The flag is true when the log is null or has an empty Id.
			EventService.OpenPage<MaintenanceLogPage>(string.IsNullOrEmpty(log?.Id));

			viewModel = new MaintenanceLogViewModel(log, fromShortcut, callback);
			InitializeComponent();

			BindingContext = viewModel;
			// Set after InitializeComponent, because the hook reads entry controls that exist only
			// after that call.
			viewModel.BeforeSaveCallback = () =>
			{
				if (string.IsNullOrWhiteSpace(this.logFlowRate.Text))
				{
					viewModel.Log.FlowRate = null;
				}

				if (string.IsNullOrWhiteSpace(this.logPressure.Text))
				{
					viewModel.Log.Pressure = null;
				}

				if (string.IsNullOrWhiteSpace(this.logSWGCellPercent.Text))
				{
					viewModel.Log.SWGCellPercent = null;
				}
			};
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			DisplayService.KeepScreenOn = true;
			// Raises a change for Pool so bindings reread it each time the page returns.
			viewModel?.NotifyPropertyChanged(nameof(MaintenanceLogViewModel.Pool));
		}

		protected override void OnDisappearing()
		{
			DisplayService.KeepScreenOn = false;

			base.OnDisappearing();
		}
	}
}
