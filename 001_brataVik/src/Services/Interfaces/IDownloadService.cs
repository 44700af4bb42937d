/*
 * Declares a logo download for a host id and checks on free device space.
 */
using System.Threading.Tasks;

namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// Downloads host logos.
    /// </summary>
    public interface IDownloadService
    {
        Task DownloadLatestLogoFromS3(string hostId);

        /// <summary>
        /// Takes a nullable size as a long, while the free space is returned as a double.
        /// </summary>
        bool HasEnoughSpace(long? size);

        double GetAvailableFreeSpace();
    }
}
