// Stands in for Prism.Navigation.INavigationAware (Prism.Forms).
namespace Prism.Navigation
{
    /// <summary>
    /// OnNavigatedFrom on the page left, OnNavigatedTo on the page reached, with the same parameters.
    /// </summary>
    public interface INavigationAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }
}
