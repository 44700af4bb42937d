// Stands in for Prism.Navigation.IDestructible (Prism.Core).
namespace Prism.Navigation
{
    /// <summary>
    /// Called when a page leaves the navigation stack for good.
    /// </summary>
    public interface IDestructible
    {
        void Destroy();
    }
}
