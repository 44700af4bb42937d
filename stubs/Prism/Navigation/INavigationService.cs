// Stands in for Prism.Navigation.INavigationService (Prism.Forms).
using System.Threading.Tasks;

namespace Prism.Navigation
{
    public interface INavigationService
    {
        Task<INavigationResult> GoBackAsync();

        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);

        /// <summary>
        /// "/A/B" replaces the main page with A holding B; "B" goes on from the current page.
        /// </summary>
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
    }
}
