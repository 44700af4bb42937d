// Stands in for Prism.Navigation.IInitialize (Prism.Forms).
namespace Prism.Navigation
{
    /// <summary>
    /// Called once, when a page is created by navigation, before OnNavigatedTo.
    /// </summary>
    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }
}
