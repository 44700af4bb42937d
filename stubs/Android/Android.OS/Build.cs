// Stands in for Android.OS.Build (Mono.Android): the device's Android version.
namespace Android.OS
{
    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// The phone stand-in runs Android 11 (API 30), which the manifest also targets.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.R;
        }
    }
}
