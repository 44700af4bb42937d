// Stands in for Rg.Plugins.Popup.Popup (Rg.Plugins.Popup, Android build): the activity's hooks into the popup stack.
using System;
using Android.Content;
using Rg.Plugins.Popup.Services;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>
        /// Hooks popups to the activity; the popup stack here needs no native setup.
        /// </summary>
        public static void Init(Context context)
        {
        }

        /// <summary>
        /// Back closes the top popup if one is open (true); otherwise the handler runs (false).
        /// </summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var popupNavigation = PopupNavigation.Instance;

            if (popupNavigation.PopupStack.Count > 0)
            {
                popupNavigation.PopAsync();
                return true;
            }

            backPressedHandler?.Invoke();
            return false;
        }
    }
}
