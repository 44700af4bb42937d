// Stands in for the Android part of Xamarin.Essentials.Platform (Xamarin.Essentials, Android build): the entry points
// the activity calls with Android types.
using Android.Content.PM;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>
        /// Completes Essentials' pending permission requests; the Essentials stand-in makes none, so there is nothing
        /// to complete.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
