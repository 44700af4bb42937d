// Stands in for Prism.Navigation.PageNavigationSource (Prism.Forms).
namespace Prism.Navigation
{
    /// <summary>
    /// Who is moving pages: the navigation service, or the device (back button, toolbar back).
    /// </summary>
    internal enum PageNavigationSource
    {
        NavigationService,
        Device
    }
}
