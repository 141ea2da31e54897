// Stand-in for Rg.Plugins.Popup's Android side: Init does nothing more on the stand-in device,
// and SendBackPressed closes the top popup (PopupNavigation of the Rg.Plugins.Popup stand-in)
// if one is open, else runs the activity's own back handling.
using System;
using Rg.Plugins.Popup.Services;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static void Init(Android.Content.Context context, Android.OS.Bundle bundle)
        {
        }

        public static void SendBackPressed(Action backPressedHandler = null)
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                _ = PopupNavigation.Instance.PopAsync();
                return;
            }
            backPressedHandler?.Invoke();
        }
    }
}
