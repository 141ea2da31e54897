/*
 * Android HUD service, registered with the Xamarin.Forms dependency service. It forwards show,
 * toast and dismiss calls to XHUD with a black mask type and discards any exception they throw.
 */
using Xamarin.Essentials;
using ERHUD = XHUD.HUD;
using ERHUDType = XHUD.MaskType;

[assembly: Xamarin.Forms.Dependency(typeof(CydeBex.Droid.HudService))]
namespace CydeBex.Droid
{
    public class HudService : IHudService
    {
        public void ShowHud(string message)
        {
            try {
                ERHUD.Show(message, -1, ERHUDType.Black);
            } catch { }
        }

        public void ShowToast(string message)
        {
            try {
                ERHUD.ShowToast(message, ERHUDType.Black);
            } catch { }   
        }

        public void Dismiss()
        {
            try {
                ERHUD.Dismiss();
            } catch { }
        }
    }

}
