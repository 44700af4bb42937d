// Stands in for Android.Views.WindowManagerFlags (Mono.Android).
using System;

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        // FLAG_SECURE: the window's content may not be captured (no screenshots).
        Secure = 8192
    }
}
