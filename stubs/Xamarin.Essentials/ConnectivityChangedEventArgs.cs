// Stands in for Xamarin.Essentials.ConnectivityChangedEventArgs (Xamarin.Essentials): the network access after a change.
using System;

namespace Xamarin.Essentials
{
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }
}
