// Stands in for Xamarin.Forms.Platform.Android's device info: a portrait phone screen, 360 x 760 dp at 3x.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal class AndroidDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 2280);

        public override Size ScaledScreenSize => new Size(360, 760);

        public override double ScalingFactor => 3;
    }
}
