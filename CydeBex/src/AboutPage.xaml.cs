/*
 * Shows the app version and build, the signed-in account id, the subscription expiry and a theme
 * picker, and handles copying the id, opening a website, restoring a purchase and closing. The
 * constructor fills every label from AppSettings and SubscriptionHelper. Picking a theme stores
 * its index in the settings, saves them and calls App.SwitchTheme.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CydeBex.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex
{
	public partial class AboutPage : ContentPage
	{
		public AboutPage (bool modal = false)
		{
			InitializeComponent ();

			// Only a modal page keeps its toolbar items, which fits Cancel_Clicked popping a modal
			// page.
			if (!modal)
				ToolbarItems.Clear ();

			textVersion.Text = $"{AppInfo.VersionString} ({AppInfo.BuildString})";

			var authUserId = AppSettings.Instance.AuthUserId;

			if (string.IsNullOrEmpty(authUserId))
				cardAccountInfo.IsVisible = false;
				
			// The label is still filled when the card is hidden; a null id shows "?".
			labelAccountId.Text = authUserId ?? "?";
		
			var subDate = SubscriptionHelper.ExpiryDate;
			if (subDate != null)
				textSub.Text = subDate.Value.ToLocalTime ().ToString ("MMM d, yyyy, h:mm tt");
			else
				textSub.Text = "Not Subscribed";

			pickerTheme.ItemsSource = AppThemes;

			try {
				// The stored theme is used as a list index, so 2 selects "Always Dark"; an
				// out-of-range value throws and leaves the picker without a selection.
				pickerTheme.SelectedValue = AppThemes [AppSettings.Instance.AppTheme].Value;
			} catch { }
			
			// Subscribing after the initial selection keeps that selection from saving the
			// settings or switching the theme.
			pickerTheme.SelectedIndexChanged += Picker_SelectedIndexChanged;
		}

		public class AppThemeInfo {
			public string Name { get; set; }
			public string Value { get; set; }
		}

		/// <summary>
		/// List order must match the stored indices, because the picker handler saves SelectedIndex
		/// and the constructor reads it back by position.
		/// </summary>
		readonly List<AppThemeInfo> AppThemes = new List<AppThemeInfo> {
			new AppThemeInfo { Name = "Default", Value = "0" },
			new AppThemeInfo { Name = "Always Light", Value = "1" },
			new AppThemeInfo { Name = "Always Dark", Value = "2" },
		};

		async void Handle_Clicked(object sender, System.EventArgs e)
		{
			await DependencyService.Get<IWebNavigationService>().Navigate("https://www.cydebex.com");
		}

		async void Cancel_Clicked(object sender, EventArgs e)
		{
			await Navigation.PopModalAsync ();
		}

		async void Handle_CopyClicked (object sender, EventArgs e)
		{
			var authUserId = AppSettings.Instance?.AuthUserId ?? string.Empty;
            
            if (!string.IsNullOrEmpty(authUserId))
            {
                await Clipboard.SetTextAsync(AppSettings.Instance?.AuthUserId ?? string.Empty);
                HudService.ShowToast($"Copied {authUserId} to clipboard!");
            }
		}

		async void Restore_Clicked (object sender, EventArgs e)
		{
			HudService.ShowHud ("Loading...");

			await Task.Delay (5000);

			try {

				var recover = await SubscriptionHelper.Service.RestoreSubscription (false);

				if (recover)
				{
					await DialogService.DisplayAlert("Subscription Restored", "Your subscription was successfully restored!", "OK");
					await Navigation.PopAsync(true);
				}
				else
					await DialogService.DisplayAlert("No Subscription Found", "Sorry, We couldn't find a valid subscription to restore.", "OK");

			} catch (Exception ex) {
				// A failed restore is logged and shown, not left to escape this async void handler.
				EventService.LogException (ex);
				await DialogService.DisplayGenericNetworkErrorDialog ();
			} finally {
				// The HUD is dismissed whether the restore succeeds, finds nothing or throws.
				HudService.Dismiss ();
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}

		async void Picker_SelectedIndexChanged (object sender, EventArgs e)
		{
			AppSettings.Instance.AppTheme = (sender as Picker).SelectedIndex;

			await AppSettings.Save (AppSettings.Instance);

			App.SwitchTheme ();
		}
	}
}
