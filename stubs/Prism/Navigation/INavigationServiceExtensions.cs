// Stands in for Prism.Navigation.INavigationServiceExtensions (Prism.Forms).
using System.Threading.Tasks;

namespace Prism.Navigation
{
    public static class INavigationServiceExtensions
    {
        /// <summary>
        /// The path from the main page to the page shown, e.g. "/FlyoutMenuPage/NavigationPage/RoomsPage".
        /// </summary>
        public static string GetNavigationUriPath(this INavigationService navigationService) =>
            ((PageNavigationService)navigationService).GetNavigationUriPath();

        public static Task<INavigationResult> NavigateAsync(this INavigationService navigationService, string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true) =>
            ((PageNavigationService)navigationService).NavigateAsync(name, parameters, useModalNavigation, animated);
    }
}
