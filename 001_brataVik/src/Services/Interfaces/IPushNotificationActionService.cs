/*
 * Declares the push notification handler. It decides, per host identifier and room, whether a
 * system action applies, and runs system or user actions for a PushNotificationData. It also
 * updates message data from a notification and keeps a notification context that can be read and
 * cleared.
 */
using System;
using System.Threading.Tasks;
using brataVik.DTO;

namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// Acts on received push notifications.
    /// </summary>
    public interface IPushNotificationActionService
    {
        event EventHandler<UpdateUnreadMessageCountEventArgs> RefreshUnreadMessageCountEvent;

        Task<bool> ShouldTriggerSystemAction(string targetIdentifier, Guid chatRoomId);

        Task TriggerSystemAction(PushNotificationData pushNotificationContext);

        Task TriggerUserAction(PushNotificationData pushNotificationContext);

        Task<bool> UpdatePushNotificationMessagesData(PushNotificationData pushNotification);

        PushNotificationData GetPushNotificationContext();

        void ClearPushNotificationContext();
    }
}
