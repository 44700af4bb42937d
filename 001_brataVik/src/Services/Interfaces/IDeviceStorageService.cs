namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// The device's free storage, given by the platform head.
    /// </summary>
    public interface IDeviceStorageService
    {
        double GetAvailableFreeSpace();
    }
}
