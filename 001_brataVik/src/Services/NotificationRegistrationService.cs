using System;
using System.Linq;
using System.Threading.Tasks;
using EnsureThat;
using brataVik.Constants;
using brataVik.Exceptions;
using brataVik.Helpers;
using brataVik.Services.Interfaces;
using Microsoft.Extensions.Logging;

namespace brataVik.Services
{
    /// <summary>
    /// Registers this device's push token with the hub for the logged-in user; the token last
    /// registered is kept in secure storage under "device_token".
    /// </summary>
    public class NotificationRegistrationService : INotificationRegistrationService
    {
        private readonly IHubApiService _hubApiService;
        private readonly IDeviceRegistrationService _deviceRegistrationService;
        private readonly ISecureStorageService _secureStorageService;
        private readonly ILogger _logger;

        public NotificationRegistrationService(IHubApiService hubApiService,
            IDeviceRegistrationService deviceRegistrationService,
            ISecureStorageService secureStorageService)
        {
            _hubApiService = EnsureArg.IsNotNull(hubApiService, nameof(hubApiService));
            _deviceRegistrationService = EnsureArg.IsNotNull(deviceRegistrationService, nameof(deviceRegistrationService));
            _secureStorageService = EnsureArg.IsNotNull(secureStorageService, nameof(secureStorageService));
            _logger = LoggingHelper.Log();
        }

        public async Task RegisterDevice()
        {
            // No registration data (no push support or no token yet) means nothing can be
            // registered.
            var registration = _deviceRegistrationService.GetDeviceRegistration();
            if (registration == null)
            {
                return;
            }

            var result = await _hubApiService.RegisterPushNotifications(registration);
            if (!result.Success)
            {
                throw new PushNotificationException(result.Errors?.FirstOrDefault() ?? "Unable to register the device for notifications.");
            }

            await _secureStorageService.Set(AppConstants.SecureStorage.DeviceToken, registration.DeviceToken);
        }

        public async Task UnregisterDevice()
        {
            try
            {
                // Only a registered device with a user token to send it with is unregistered; a
                // call without the token would start a forced logout in the middle of this one.
                var deviceToken = await _secureStorageService.Get(AppConstants.SecureStorage.DeviceToken);
                var registration = _deviceRegistrationService.GetDeviceRegistration();
                if (string.IsNullOrEmpty(deviceToken) || registration == null || !await HasUserToken())
                {
                    return;
                }

                registration.DeviceToken = deviceToken;
                var result = await _hubApiService.UnregisterPushNotifications(registration);
                if (!result.Success)
                {
                    _logger.LogWarning("Failed to unregister the device for notifications: " + result.Errors?.FirstOrDefault());
                }

                _secureStorageService.Remove(AppConstants.SecureStorage.DeviceToken);
            }
            catch (Exception ex)
            {
                // The logout that called this goes on whatever happened here.
                ErrorManagementService.LogException(_logger, ex, LogLevel.Error);
            }
        }

        public async Task RefreshRegistration()
        {
            // Only a device already registered for a logged-in user is registered again; a new
            // login registers the device itself.
            var deviceToken = await _secureStorageService.Get(AppConstants.SecureStorage.DeviceToken);
            var registration = _deviceRegistrationService.GetDeviceRegistration();
            if (string.IsNullOrEmpty(deviceToken) || registration == null || registration.DeviceToken == deviceToken || !await HasUserToken())
            {
                return;
            }

            // The old token is dropped before the new one is registered; a refused call (the hub
            // has logged the user out) registers nothing.
            var oldRegistration = _deviceRegistrationService.GetDeviceRegistration();
            oldRegistration.DeviceToken = deviceToken;
            if ((await _hubApiService.UnregisterPushNotifications(oldRegistration)).Success)
            {
                await RegisterDevice();
            }
        }

        private async Task<bool> HasUserToken()
        {
            return !string.IsNullOrEmpty(await _secureStorageService.Get(AppConstants.SecureStorage.UserToken));
        }
    }
}
