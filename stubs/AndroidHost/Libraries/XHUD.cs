// Stand-in for XHUD (the Android progress HUD and toast library 003's HudService uses): the HUD
// and toasts appear on the stand-in device's screen (StandInDevice.Hud, Toasts, HudMessages).
using AndroidHost;

namespace XHUD
{
    public enum MaskType
    {
        None = 1,
        Clear = 2,
        Black = 3,
        Gradient = 4,
    }

    public static class HUD
    {
        public static Android.App.Activity MyActivity { get; set; }

        /// <summary>
        /// Shows the progress HUD with message until Dismiss.
        /// </summary>
        public static void Show(string message, int progress = -1, MaskType maskType = MaskType.None)
        {
            StandInDevice.ShowHud(message);
        }

        public static void ShowToast(string message, MaskType maskType = MaskType.None)
        {
            StandInDevice.ShowToast(message);
        }

        public static void Dismiss()
        {
            StandInDevice.DismissHud();
        }
    }
}
