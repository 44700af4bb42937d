/*
 * Sends an App Center analytics event for memory pressure, tagged with the saved user name, the
 * device model and the OS version. The secure storage service must be given at construction and is
 * read again on each call.
 */
using System.Threading.Tasks;
using EnsureThat;
using brataVik.Constants;
using brataVik.Services.Interfaces;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;

namespace brataVik.Services
{
    public class AppCenterEventService : IAppCenterEventService
    {
        private readonly ISecureStorageService _secureStorageService;

        public AppCenterEventService(ISecureStorageService secureStorageService)
        {
            _secureStorageService = EnsureArg.IsNotNull(secureStorageService, nameof(secureStorageService));
        }

        public async Task TrackMemoryPressure()
        {
            // The user name is read from secure storage and awaited, so the event is sent only
            // after that read finishes.
            var userName = await _secureStorageService.Get(AppConstants.SecureStorage.Username);
            var properties = new System.Collections.Generic.Dictionary<string, string>
            {
                { AppConstants.AppCenterEvents.Parameters.UserName, userName },
                { AppConstants.AppCenterEvents.Parameters.Device, DeviceInfo.Model },
                { AppConstants.AppCenterEvents.Parameters.OsVersion, DeviceInfo.VersionString }
            };

            Analytics.TrackEvent(AppConstants.AppCenterEvents.MemoryPressure, properties);
        }
    }
}
