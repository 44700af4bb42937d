// Stands in for Xamarin.Essentials.VersionTracking (Xamarin.Essentials): the versions and builds of the app launched on
// this device, kept in version_tracking.json in the device's data folder.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        // The app's version name and code, as its Android manifest declares them.
        private const string AppVersion = "1.0";
        private const string AppBuild = "1";

        private const string VersionsKey = "VersionTracking.Versions";
        private const string BuildsKey = "VersionTracking.Builds";

        private static readonly DataFile _file = new DataFile("version_tracking.json");
        private static List<string> _versions;
        private static List<string> _builds;

        /// <summary>
        /// Records this launch's version and build in the stored history (once each) and notes whether they are new.
        /// </summary>
        public static void Track()
        {
            if (_versions != null)
                return;

            _versions = _file.Get(VersionsKey, new List<string>());
            _builds = _file.Get(BuildsKey, new List<string>());

            IsFirstLaunchEver = _versions.Count == 0 && _builds.Count == 0;
            IsFirstLaunchForCurrentVersion = !_versions.Contains(AppVersion);
            IsFirstLaunchForCurrentBuild = !_builds.Contains(AppBuild);

            if (IsFirstLaunchForCurrentVersion)
            {
                _versions.Add(AppVersion);
                _file.Set(VersionsKey, JArray.FromObject(_versions));
            }

            if (IsFirstLaunchForCurrentBuild)
            {
                _builds.Add(AppBuild);
                _file.Set(BuildsKey, JArray.FromObject(_builds));
            }
        }

        public static bool IsFirstLaunchEver { get; private set; }

        public static bool IsFirstLaunchForCurrentVersion { get; private set; }

        public static bool IsFirstLaunchForCurrentBuild { get; private set; }

        public static string CurrentVersion => AppVersion;

        public static string CurrentBuild => AppBuild;

        public static string PreviousVersion => Previous(Versions);

        public static string PreviousBuild => Previous(Builds);

        public static string FirstInstalledVersion => Versions.FirstOrDefault();

        public static string FirstInstalledBuild => Builds.FirstOrDefault();

        public static IEnumerable<string> VersionHistory => Versions.ToArray();

        public static IEnumerable<string> BuildHistory => Builds.ToArray();

        private static List<string> Versions
        {
            get
            {
                Track();
                return _versions;
            }
        }

        private static List<string> Builds
        {
            get
            {
                Track();
                return _builds;
            }
        }

        // The one launched before the current one, if the history has one.
        private static string Previous(List<string> history) => history.Count >= 2 ? history[history.Count - 2] : null;
    }
}
