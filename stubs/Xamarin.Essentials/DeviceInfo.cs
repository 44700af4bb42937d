// Stands in for Xamarin.Essentials.DeviceInfo (Xamarin.Essentials): what the phone says about itself; the phone
// stand-in is an Android 11 phone.
namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static string Model => "Phone stand-in";

        public static string VersionString => "11";

        public static DevicePlatform Platform => DevicePlatform.Android;
    }
}
