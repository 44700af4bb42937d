/*
 * Handles Firebase Cloud Messaging events on Android. A new token is stored on the device
 * registration service before the registration refresh starts, so the refresh can read it. An
 * incoming message is acted on only when its data holds action, identifier, chat room id and
 * unread count, and all of them parse. The app's action service then decides whether to act. If it
 * does, the action runs first and a local alert is posted after it. The four dependent services
 * are resolved through GetService on first use and cached in fields.
 */
using System;
using Android.App;
using Firebase.Messaging;
using brataVik.Droid.PlatformServices.Interfaces;
using brataVik.Enum;
using brataVik.Services;
using brataVik.Services.Interfaces;

namespace brataVik.Droid.PlatformServices
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class PushNotificationFirebaseMessagingService : FirebaseMessagingService
    {
        // Backing fields for the lazily resolved properties below; each stays null until its
        // property is first read.
        private INotificationRegistrationService _notificationRegistrationService;
        private IDeviceRegistrationService _deviceRegistrationService;
        private IPushNotificationActionService _notificationActionService;
        private ILocalNotificationService _localNotificationService;
        private INotificationRegistrationService NotificationRegistrationService
            => _notificationRegistrationService ?? (_notificationRegistrationService = GetService.Resolve<INotificationRegistrationService>());
        private IDeviceRegistrationService DeviceRegistrationService
            => _deviceRegistrationService ?? (_deviceRegistrationService = GetService.Resolve<IDeviceRegistrationService>());
        private IPushNotificationActionService NotificationActionService
            => _notificationActionService ?? (_notificationActionService = GetService.Resolve<IPushNotificationActionService>());
        private ILocalNotificationService LocalNotificationService
            => _localNotificationService ?? (_localNotificationService = GetService.Resolve<ILocalNotificationService>());

        public override void OnNewToken(string token)
        {
            DeviceRegistrationService.Token = token;
            NotificationRegistrationService.RefreshRegistration()
                .ContinueWith(task =>
                {
                    // This rethrow happens inside a continuation whose task is never awaited, so
                    // the fault never reaches OnNewToken's caller.
                    if (task.IsFaulted && task.Exception != null)
                        throw task.Exception;
                });
        }

        // Because the method is async void, Firebase's caller does not wait for the awaits below.
        public override async void OnMessageReceived(RemoteMessage message)
        {
            base.OnMessageReceived(message);

            // All four keys must be present; a message missing any of them is ignored without
            // logging.
            if (message.Data.TryGetValue("action", out var action)
                && message.Data.TryGetValue("identifier", out var identifier)
                && message.Data.TryGetValue("chatroomid", out var chatRoomId)
                && message.Data.TryGetValue("unreadchatroom", out var chatRoomUnreadCount))
            {
                // The message is dropped silently if the action is empty or has no entry in
                // ActionMappings, or if any field fails to parse. For example, an unread count of
                // "3a" or an identifier of "abc" stops it here. The identifier must parse as a
                // Guid but is passed on as the original string.
                if (string.IsNullOrEmpty(action) ||
                    !PushNotificationActionService.ActionMappings.TryGetValue(action, out var pushNotificationAction) ||
                    !Guid.TryParse(identifier, out var messageId) ||
                    !Guid.TryParse(chatRoomId, out var roomId) ||
                    !int.TryParse(chatRoomUnreadCount, out var unreadMessageCount))
                {
                    return;
                }

                // Asks the action service, by message identifier and room, whether this push
                // should trigger anything at all.
                var shouldTrigger = await NotificationActionService.ShouldTriggerSystemAction(identifier, roomId);

                if (shouldTrigger)
                {
                    var pushNotificationData = new DTO.PushNotificationData
                    {
                        ActionType = pushNotificationAction,
                        TargetIdentifier = identifier,
                        ChatRoomId = roomId,
                        ChatRoomUnreadMessageCount = unreadMessageCount
                    };

                    await NotificationActionService.TriggerSystemAction(pushNotificationData);
                    // A local alert is posted only for triggered messages, and only after the
                    // system action has finished.
                    LocalNotificationService.SendNewMessageLocalNotification(message);
                }
            }
        }
    }
}
