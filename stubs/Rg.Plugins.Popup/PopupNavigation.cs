// Stands in for Rg.Plugins.Popup.Services.PopupNavigation (Rg.Plugins.Popup): the app-wide popup stack.
using Rg.Plugins.Popup.Contracts;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        private static IPopupNavigation _instance;

        public static IPopupNavigation Instance => _instance ?? (_instance = new PopupNavigationImpl());
    }
}
