/*
 * Builds the Android push-notification registration request from the Firebase token held in Token,
 * which must be set before GetDeviceRegistration is called. The request is built only when Google
 * Play Services is available and the token is not blank. Any failure on the way is logged and
 * turned into a null result. When Play Services is missing, GetPlayServicesError picks the message
 * that is logged.
 */
using System;
using Android.App;
using Android.Gms.Common;
using Android.Provider;
using brataVik.DTO.Hub.Request;
using brataVik.Exceptions;
using brataVik.Enum;
using brataVik.Services;
using brataVik.Services.Interfaces;
using brataVik.Helpers;
using Microsoft.Extensions.Logging;

namespace brataVik.Droid.PlatformServices
{
    public class DeviceRegistrationService : IDeviceRegistrationService
    {
        private readonly ILogger _logger;
        public string Token { get; set; }
        public bool AreNotificationsSupported
            => GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(Application.Context)
            == ConnectionResult.Success;

        public string DeviceId
            => Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);

        public DeviceRegistrationService()
        {
            _logger = LoggingHelper.Log();
        }

        public RegisterPushNotificationRequestData GetDeviceRegistration()
        {
            try
            {
                // Play Services is checked before the token, so a device without it logs that
                // reason even when a token is set.
                if (!AreNotificationsSupported)
                {
                    throw new PushNotificationException(GetPlayServicesError());
                }

                if (string.IsNullOrWhiteSpace(Token))
                {
                    throw new PushNotificationException("Unable to resolve token for FCM.");
                }

                var request = new RegisterPushNotificationRequestData
                {
                    DeviceToken = Token,
                    DeviceType = DeviceType.Android
                };

                return request;
            }
            catch (Exception e)
            {
                // Both the thrown PushNotificationExceptions and any other failure end here, so
                // callers get null, not an exception, when registration is impossible.
                ErrorManagementService.LogException(_logger, e, LogLevel.Error);
                return null;
            }
        }

        private string GetPlayServicesError()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(Application.Context);

            // Play Services is queried again here. A user-resolvable code yields Play Services'
            // own error text, any other failure code the unsupported-device text, and a success
            // code the fallback sentence.
            return resultCode != ConnectionResult.Success
                ? GoogleApiAvailability.Instance.IsUserResolvableError(resultCode)
                    ? GoogleApiAvailability.Instance.GetErrorString(resultCode)
                    : "This device is not supported"
                : "An error occurred preventing the user of push notifications.";
        }
    }
}
