// Stands in for Xamarin.Essentials.DevicePlatform (Xamarin.Essentials): the name of an operating system.
using System;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Only Android and iOS exist in this stub; the library also defines others, such as UWP, Tizen
    /// and Unknown, and a Create method.
    /// </summary>
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string _devicePlatform;

        private DevicePlatform(string devicePlatform)
        {
            _devicePlatform = devicePlatform;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => string.Equals(_devicePlatform, other._devicePlatform);

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => _devicePlatform == null ? 0 : _devicePlatform.GetHashCode();

        public override string ToString() => _devicePlatform ?? string.Empty;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }
}
