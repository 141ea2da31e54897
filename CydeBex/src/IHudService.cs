/*
 * Contract for showing a HUD message or a toast, plus a Dismiss call.
 */
namespace CydeBex
{
    public interface IHudService
    {
        void ShowHud(string message);
        void ShowToast(string message);
        void Dismiss();
    }
}
