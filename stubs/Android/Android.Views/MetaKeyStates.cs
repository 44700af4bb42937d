// Stands in for Android.Views.MetaKeyStates (Mono.Android): modifier keys held during an event.
using System;

namespace Android.Views
{
    [Flags]
    public enum MetaKeyStates
    {
        None = 0
    }
}
