// Stands in for Xamarin.Essentials.FileSystem (Xamarin.Essentials): the app's private folders on the device.
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory => DeviceData.Folder;

        public static string CacheDirectory
        {
            get
            {
                var cacheDirectory = Path.Combine(DeviceData.Folder, "cache");
                Directory.CreateDirectory(cacheDirectory);
                return cacheDirectory;
            }
        }
    }
}
