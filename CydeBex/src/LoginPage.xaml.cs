/*
 * Presents the sign-in screen and drives every sign-in path toward one outcome, the LoginComplete
 * callback. Most button handlers and the password box's Completed handler pass a provider string
 * to HandleLogin. The skip handler records the declined login and fires the callback directly, and
 * two handlers only open web pages. HandleLogin sends "tfp" through App.ApiClient with the typed
 * username and password, and every other provider through a web or native Apple authenticator and
 * then DataClient. Any exception becomes a generic alert, and the progress HUD is dismissed on
 * every exit.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using CydeBex.Services;
using PoolMath;

namespace CydeBex {

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginPage : ContentPage {

		public LoginPage() {
			EventService.OpenPage<LoginPage>();
			InitializeComponent();

			NavigationPage.SetHasNavigationBar(this, false);

			// On Android the separate image views are hidden and the logos are set on the buttons
			// themselves instead.
			if (Device.RuntimePlatform == "Android") {

				imageLoginFacebook.IsVisible = false;
				imageLoginGoogle.IsVisible = false;

				buttonLoginFacebook.ImageSource = "facebook.png";
				buttonLoginGoogle.ImageSource = "google.png";
			}
		}

		/// <summary>
		/// Set by whoever shows this page and invoked after a successful sign-in or a skip; nothing
		/// happens if it is null.
		/// </summary>
		public Action LoginComplete { get; set; }

		async void Handle_LoginFacebookClicked(object sender, EventArgs e) {
			await HandleLogin("facebook");
		}

		async void Handle_LoginGoogleClicked(object sender, EventArgs e) {
			await HandleLogin("google");
		}

		async void Handle_LoginTwitterClicked(object sender, EventArgs e) {
			await HandleLogin("twitter");
		}

		async void Handle_LoginMicrosoftClicked(object sender, EventArgs e) {
			await HandleLogin("microsoftaccount");
		}

		async void Handle_LoginAppleClicked(object sender, EventArgs e) {
			await HandleLogin("apple");
		}

		async void Handle_TfpLoginClicked(object sender, EventArgs e) {
			await HandleLogin("tfp");
		}

		async void Handle_TfpRegisterClicked(object sender, EventArgs e) {
			await DependencyService.Get<IWebNavigationService>().Navigate("https://www.community.example/register/");
		}

		async void Handle_TfpForgotPasswordClicked(object sender, EventArgs e) {
			await DependencyService.Get<IWebNavigationService>().Navigate("https://www.community.example/lost-password/");
		}

		async void Handle_SkipLoginClicked(object sender, EventArgs e) {
			// The flag is saved before the callback fires, so the declined choice is already
			// stored when the caller moves on.
			AppSettings.Instance.DeclinedLogin = true;
			await AppSettings.Save(AppSettings.Instance);

			LoginComplete?.Invoke();
		}

		async Task HandleLogin(string provider) {

			try {

				String email = null;
				String username = null;
				String password = null;

				EventService.Log("Logging in with: {0}", provider);

				if (provider == "tfp") {

					username = textUser.Text;
					password = textPwd.Text;

					EventService.Log("Signing in with: {0}", provider.ToUpperInvariant());

					HudService.ShowHud("Signing in...");

					// A null result leaves the fields and page unchanged and shows no alert.
					if (await App.ApiClient.AuthenticateAsync(provider, username, password, email) != null) {

						textUser.Text = string.Empty;
						textPwd.Text = string.Empty;

						await AppSettings.Save(AppSettings.Instance);

						LoginComplete?.Invoke();
					}

				} else {
					bool wasAppleNative = false;

					WebAuthenticatorResult result;
					// Apple on iOS 13 or later uses the native dialog, and every other case goes
					// through the web flow.
					if (provider == "apple" &&
					    DeviceInfo.Platform == DevicePlatform.iOS &&
					    DeviceInfo.Version >= new Version(13,0)) {

						wasAppleNative = true;

						result = await AppleSignInAuthenticator.AuthenticateAsync(
							new AppleSignInAuthenticator.Options {
								IncludeEmailScope = true,
								IncludeFullNameScope = true });

					} else {
						// The provider becomes a title-cased path segment, so "google" becomes
						// "Google" and "microsoftaccount" becomes "Microsoftaccount".
						string providerUrl = System.Globalization.CultureInfo.InvariantCulture.TextInfo.ToTitleCase(provider);
						result = await WebAuthenticator.AuthenticateAsync(new Uri($"https://api.appservice.example/mobileauth/{providerUrl}"), new Uri("poolmathapp://"));
					}

					if (wasAppleNative) {
						// The native Apple result gets its user_id copied into access_token so
						// that the empty-token check below passes.
						result.Put("access_token", result.Get("user_id"));
					}

					// An empty token throws here, and the catch below turns that into the failure
					// alert.
					if (string.IsNullOrWhiteSpace(result?.AccessToken)) {
						throw new PermissionException("Login failed");
					}

					if (await DataClient.Instance.AuthenticateAsync(result, wasAppleNative) != null) {

						textUser.Text = string.Empty;
						textPwd.Text = string.Empty;

						await AppSettings.Save(AppSettings.Instance);

						LoginComplete?.Invoke();
					}
				}

			} catch (Exception ex) {
				EventService.Log(ex, true);
				await DisplayAlert("Sign-in Failed", "Something went wrong signing in, please try again!", "OK");

			} finally {
				// This runs on every exit, including web sign-ins where no HUD was shown.
				HudService.Dismiss();
			}
		}

		/// <summary>
		/// Pressing return in the password box starts the same sign-in as the button.
		/// </summary>
		async void textPwd_Completed(object sender, EventArgs e) {
			await HandleLogin("tfp");
		}

		protected async void About_Clicked(object sender, EventArgs e) {

			var aboutPage = new AboutPage(true);
			await App.Instance.NavigateToModal(aboutPage);
		}

		protected override void OnAppearing() {
			base.OnAppearing();

			if (Device.RuntimePlatform == "iOS") {

				var sa = DependencyService.Get<ISafeAreaService>().Get();
				// Moves the About button down by the top safe-area inset plus 10, keeping its
				// other margins.
				aboutButton.Margin = new Thickness(aboutButton.Margin.Left, 10 + sa.Top, aboutButton.Margin.Right, aboutButton.Margin.Bottom);
			}
		}

		protected override bool OnBackButtonPressed() {

			// Returning true consumes the hardware back press, so back never leaves this page.
			base.OnBackButtonPressed();
			return true;
		}
	}
}
