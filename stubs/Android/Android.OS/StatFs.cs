// Stands in for Android.OS.StatFs (Mono.Android): block counts of the file system holding a path.
using System.IO;

namespace Android.OS
{
    public class StatFs : Java.Lang.Object
    {
        // .NET reports free space in bytes; the stand-in counts it in blocks of this size.
        private const long BlockSize = 4096;

        private readonly string _path;

        public StatFs(string path)
        {
            _path = path;
        }

        public long BlockSizeLong => BlockSize;

        /// <summary>
        /// Blocks free to the app on the volume that holds the path, read afresh on each call.
        /// </summary>
        public long AvailableBlocksLong => new DriveInfo(_path).AvailableFreeSpace / BlockSize;
    }
}
