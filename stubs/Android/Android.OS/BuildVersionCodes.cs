// Stands in for Android.OS.BuildVersionCodes (Mono.Android): API levels.
namespace Android.OS
{
    public enum BuildVersionCodes
    {
        O = 26,
        R = 30
    }
}
