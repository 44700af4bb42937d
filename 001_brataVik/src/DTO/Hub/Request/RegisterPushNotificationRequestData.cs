/*
 * Registers a device token and its device type for push notifications.
 */
using brataVik.Enum;

namespace brataVik.DTO.Hub.Request
{
    public class RegisterPushNotificationRequestData : VersionedRequestData
    {
        public string DeviceToken { get; set; }

        public DeviceType DeviceType { get; set; }
    }
}
