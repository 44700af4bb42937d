// Stands in for Android.App.PendingIntent (Mono.Android): an intent to start an activity later, on the app's behalf.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.App
{
    public sealed class PendingIntent : Java.Lang.Object
    {
        // The system keeps one PendingIntent per request code and target activity.
        private static readonly Dictionary<(int, Type), PendingIntent> _pendingIntents = new Dictionary<(int, Type), PendingIntent>();

        private PendingIntent(Intent intent)
        {
            Intent = intent;
        }

        /// <summary>
        /// Stand-in only: the intent delivered to the activity when the PendingIntent is sent (e.g. the notification is opened).
        /// </summary>
        public Intent Intent { get; }

        /// <summary>
        /// Returns the existing PendingIntent for the same request code and activity if there is one; with
        /// UpdateCurrent its extras are replaced by the new intent's, so every holder sees the latest ones.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (_pendingIntents)
            {
                var key = (requestCode, intent.ComponentType);

                if (_pendingIntents.TryGetValue(key, out var existing))
                {
                    if ((flags & PendingIntentFlags.UpdateCurrent) != 0)
                    {
                        existing.Intent.ReplaceExtras(intent);
                    }

                    return existing;
                }

                var pendingIntent = new PendingIntent(intent);
                _pendingIntents[key] = pendingIntent;
                return pendingIntent;
            }
        }
    }
}
