// Stands in for Android.App.PendingIntentFlags (Mono.Android).
using System;

namespace Android.App
{
    [Flags]
    public enum PendingIntentFlags
    {
        // FLAG_UPDATE_CURRENT: an existing matching PendingIntent keeps its identity but takes the new extras.
        UpdateCurrent = 134217728
    }
}
