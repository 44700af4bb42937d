using System.IO;
using Xamarin.Essentials;

namespace brataVik.Constants
{
    /// <summary>
    /// Where the app keeps its local files.
    /// </summary>
    public static class LocalStorageConstants
    {
        public static string DatabasePath => Path.Combine(FileSystem.AppDataDirectory, "brataVik.db3");
    }
}
