// Stands in for Xamarin.Essentials.Browser (Xamarin.Essentials): a web page handed to the phone's browser, which the
// phone shows as a link.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            if (string.IsNullOrWhiteSpace(uri))
                throw new ArgumentNullException(nameof(uri));

            DeviceData.Hand("link: " + new Uri(uri).AbsoluteUri);
            return Task.CompletedTask;
        }
    }
}
