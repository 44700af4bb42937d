using System.Threading.Tasks;
using EnsureThat;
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

        /// <summary>
        /// Sends a "Memory Pressure" event tagged with the stored user name, device model and OS
        /// version.
        /// </summary>
        public async Task TrackMemoryPressure()
        {
            // The user name comes from secure storage and is sent as whatever that call returns.
            var userName = await _secureStorageService.Get("user_name");
            var properties = new System.Collections.Generic.Dictionary<string, string>
            {
                { "UserName", userName },
                { "Device", DeviceInfo.Model },
                { "OS Version", DeviceInfo.VersionString }
            };

            Analytics.TrackEvent("Memory Pressure", properties);
        }
    }
}
