// Stands in for Prism.AppModel.IPageLifecycleAware (Prism.Forms).
namespace Prism.AppModel
{
    /// <summary>
    /// Mirrors the page's Appearing and Disappearing events on the page and its view model.
    /// </summary>
    public interface IPageLifecycleAware
    {
        void OnAppearing();

        void OnDisappearing();
    }
}
