// Stands in for Xamarin.Essentials.Connectivity (Xamarin.Essentials): the phone stand-in is always connected (the hub
// it reaches is its internet), so access is Internet and never changes.
using System;

namespace Xamarin.Essentials
{
    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;

        // Access never changes here, so the event is never raised.
#pragma warning disable CS0067
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
#pragma warning restore CS0067
    }
}
