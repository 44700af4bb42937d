// Stands in for Xamarin.Essentials.Launcher (Xamarin.Essentials): a link handed to the phone, which shows it.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            if (string.IsNullOrWhiteSpace(uri))
                throw new ArgumentNullException(nameof(uri));

            return OpenAsync(new Uri(uri));
        }

        public static Task OpenAsync(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));

            DeviceData.Hand("link: " + uri.AbsoluteUri);
            return Task.CompletedTask;
        }
    }
}
