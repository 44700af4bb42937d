/*
 * Fetches a host's SVG logo from a configured S3 bucket and saves it in the device's pictures
 * folder under the host id. DownloadLatestLogoFromS3 builds the object address from the bucket,
 * region and key path settings. It then downloads the bytes through a named HTTP client, checks
 * free space through the device storage service and writes the file. Failures are logged and not
 * rethrown.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using EnsureThat;
using brataVik.Constants;
using brataVik.Helpers;
using brataVik.Models;
using brataVik.Services.Interfaces;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace brataVik.Services
{
    public class DownloadService : IDownloadService
    {
        private readonly IHttpClientFactory _clientFactory;
        private readonly AppSettings _appSettings;
        private readonly ILogger _logger;

        public DownloadService(IOptions<AppSettings> appSettings, IHttpClientFactory clientFactory)
        {
            _clientFactory = EnsureArg.IsNotNull(clientFactory, nameof(clientFactory));
            _logger = LoggingHelper.Log();
            _appSettings = EnsureArg.IsNotNull(appSettings.Value, nameof(appSettings));
        }

        //Download the host's logo from S3 and store it in the MyPictures folder
        public async Task DownloadLatestLogoFromS3(string hostId)
        {
            EnsureArg.IsNotNullOrEmpty(hostId, nameof(hostId));
            var fileName = hostId + ".svg";
            // The address is in virtual-hosted style: the bucket is the subdomain, followed by the
            // region, then the key path and the file name built from the host id.
            var s3FilePath = $"https://{_appSettings.S3Settings.Bucket}.s3.{_appSettings.S3Settings.Region}.amazonaws.com/{_appSettings.S3Settings.KeyPath}/{fileName}";

            try
            {
                var client = _clientFactory.CreateClient(HubConstants.Api.HttpClientName);
                var logoBytes = await client.GetByteArrayAsync(s3FilePath);
           
                _logger.LogInformation($"S3 file path is {s3FilePath}.");
                _logger.LogInformation($"Downloading a new logo file for {hostId}.");
                
                // When space is short, the logo is not saved and nothing is logged.
                if (HasEnoughSpace(logoBytes.Length))
                {
                    //if not exist then create the MyPictures folder
                    if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)))
                        Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
                    
                    //If the file exists then the new file will write over it.
                    
                    await File.WriteAllBytesAsync
                    (
                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), fileName),
                        logoBytes
                    );
                }
            }
            catch (IOException iox)
            {
                // Disk and stream errors are logged separately from all other failures, which
                // include HTTP errors raised by the download.
                _logger.LogError(iox, "IO error occurred.");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "An Error occurred. The download failed.");
            }
        }

        public bool HasEnoughSpace(long? size)
        {
            EnsureArg.IsNotNull(size, nameof(size));
            // A null size is rejected before the comparison, so the result only reflects a real
            // byte count against the reported free space.
            return GetAvailableFreeSpace() >= size;
        }

        public double GetAvailableFreeSpace()
        {
           // The storage service is resolved from the service locator on every call instead of
           // being passed to the constructor.
           return GetService.Resolve<IDeviceStorageService>().GetAvailableFreeSpace();
        }
    }
}
