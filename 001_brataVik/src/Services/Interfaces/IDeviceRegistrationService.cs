using brataVik.DTO.Hub.Request;

namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// The device's push notification token and registration data, given by the platform head.
    /// </summary>
    public interface IDeviceRegistrationService
    {
        string Token { get; set; }

        bool AreNotificationsSupported { get; }

        string DeviceId { get; }

        RegisterPushNotificationRequestData GetDeviceRegistration();
    }
}
