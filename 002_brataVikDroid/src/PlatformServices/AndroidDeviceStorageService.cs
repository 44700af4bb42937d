/*
 * Reports free space in bytes on the file system holding the app's personal folder, as block size
 * times available blocks.
 */
using System;
using Android.OS;
using brataVik.Services.Interfaces;

namespace brataVik.Droid.PlatformServices
{
    public class AndroidDeviceStorageService : IDeviceStorageService
    {
        public double GetAvailableFreeSpace()
        {
            StatFs stat = new StatFs(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal));
            return stat.BlockSizeLong * stat.AvailableBlocksLong;
        }
    }
}
