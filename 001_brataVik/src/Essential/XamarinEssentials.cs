/*
 * Supplies the app's version and build strings from Xamarin.Essentials VersionTracking.
 */
using Essential.Interfaces;
using Xamarin.Essentials;

namespace Essential
{
    public class XamarinEssentials : IXamarinEssentials
    {
        public string CurrentVersion => VersionTracking.CurrentVersion;

        public string CurrentBuild => VersionTracking.CurrentBuild;
    }
}
