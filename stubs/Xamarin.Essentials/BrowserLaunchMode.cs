// Stands in for Xamarin.Essentials.BrowserLaunchMode (Xamarin.Essentials): in-app or external browser.
namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred = 0,
        External = 1
    }
}
