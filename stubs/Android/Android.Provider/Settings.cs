// Stands in for Android.Provider.Settings (Mono.Android): system settings the app reads.
using System;
using Android.Content;

namespace Android.Provider
{
    public class Settings : Java.Lang.Object
    {
        public class Secure : Java.Lang.Object
        {
            public const string AndroidId = "android_id";

            // ANDROID_ID: 64 random bits in hex, fixed for this run of the device.
            private static readonly string _androidId = Convert.ToHexString(Guid.NewGuid().ToByteArray(), 0, 8).ToLowerInvariant();

            /// <summary>
            /// The setting's value, or null for a setting this device does not have.
            /// </summary>
            public static string GetString(ContentResolver resolver, string name)
            {
                return name == AndroidId ? _androidId : null;
            }
        }
    }
}
