/*
 * Forwards progress-HUD and toast calls to one IHudService implementation, looked up once when the
 * class is first used.
 */
using Xamarin.Forms;

namespace CydeBex
{
	public static class HudService
	{
		private static IHudService service = DependencyService.Get<IHudService>();

		public static void ShowHud(string message)
		{
			service.ShowHud(message);
		}

		public static void ShowToast(string message)
		{
			service.ShowToast(message);
		}

		public static void Dismiss()
		{
			service.Dismiss();
		}
	}
}
