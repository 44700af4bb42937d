/*
 * Declares navigation by page class. The generic overloads carry an IAppNavigationData parameter
 * either forward to a page or back to an earlier one.
 */
using System.Threading.Tasks;
using brataVik.DTO.Navigation;
using brataVik.Views;

namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// Page navigation by page type, on top of Prism's navigation service.
    /// </summary>
    public interface IAppNavigationService
    {
        Task NavigateToAsync<TPageType>() where TPageType : BasePage;

        Task NavigateToAsync<TPageType, TParameter>(TParameter parameter)
            where TPageType : BasePage where TParameter : class, IAppNavigationData;

        /// <summary>
        /// Unlike the other generic calls, this overload puts no BasePage constraint on TPageType.
        /// </summary>
        Task ResetStackAndNavigateToAsync<TPageType>();

        /// <summary>
        /// Resets the stack by page name instead of by type.
        /// </summary>
        Task ResetStackAndNavigateToAsync(string pageName);

        /// <summary>
        /// Takes a route prefix string together with the typed page and its parameter.
        /// </summary>
        Task ResetStackAndNavigateToAsync<TPageType, TParameter>(string routePrefix, TParameter parameter)
            where TPageType : BasePage where TParameter : class, IAppNavigationData;

        Task GoBackAsync<TPageType, TParameter>(TParameter parameter)
            where TPageType : BasePage where TParameter : class, IAppNavigationData;

        Task GoBackAsync();

        /// <summary>
        /// Returns the current navigation path as a string.
        /// </summary>
        string GetNavigationUriPath();

        Task PushModalAsync<TPageType>() where TPageType : BasePage;
    }
}
