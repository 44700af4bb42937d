using System;
using Android.App;
using Android.Content;
using Firebase.Messaging;
using brataVik.Droid.PlatformServices.Interfaces;
using brataVik.Services;
using brataVik.Services.Interfaces;

namespace brataVik.Droid.PlatformServices
{
    public class LocalNotificationService : ILocalNotificationService
    {
        private const int NotificationId = 0;
        // Counts the resumes, so a count that finishes after the app came back posts nothing.
        private int _resumes;
        private ITargetHostEnvironmentService _targetHostEnvironmentService;
        /// <summary>
        /// Resolved on first use and cached afterwards.
        /// </summary>
        private ITargetHostEnvironmentService TargetHostEnvironmentService
            => _targetHostEnvironmentService ?? (_targetHostEnvironmentService = GetService.Resolve<ITargetHostEnvironmentService>());
        public void SendNewMessageLocalNotification(RemoteMessage message)
        {
            var notificationManager = Application.Context.GetSystemService(Context.NotificationService) as NotificationManager;

            if (notificationManager != null)
            {
                // Every data pair is copied into the intent extras so MainActivity can read the
                // push payload when the alert is tapped.
                var messageData = message.Data;
                // GetNotification returns null for data-only messages, which post an alert with no
                // title or text.
                var messageNotification = message.GetNotification();

                Intent intent = new Intent(Application.Context, typeof(MainActivity));
                foreach (var key in messageData)
                {
                    intent.PutExtra(key.Key, key.Value);
                }

                // Ids fall in 1 to 9999, so 0 stays the unread-count alert's; two alerts can still
                // collide and one replaces the other.
                var random = new Random(); //Pull some randomization for cases where notification id 0 is already in use
                var randomizedNotificationId = random.Next(1, 10000);

                // The alert's id is its request code, so each alert keeps a PendingIntent of its own
                // with the extras of its own push.
                PendingIntent pendingIntent = PendingIntent.GetActivity(Application.Context, randomizedNotificationId, intent, PendingIntentFlags.UpdateCurrent);

                Notification.Builder notificationBuilder = new Notification.Builder(Application.Context, "brataVik_new_message_notification_channel")
                    .SetContentTitle(messageNotification?.Title) //Message Title
                    .SetContentText(messageNotification?.Body) // Message Content
                    .SetSmallIcon(Resource.Mipmap.logo_daldanex_foreground)
                    .SetAutoCancel(true)
                    .SetContentIntent(pendingIntent);

                var notification = notificationBuilder.Build();

                notificationManager.Notify(randomizedNotificationId, notification);
            }
        }

        /// <summary>
        /// Being async void, any exception from the count lookup is not returned to the caller.
        /// </summary>
        public async void SendUnreadMessageLocalNotification()
        {
            var resumes = _resumes;
            var unreadCount = await TargetHostEnvironmentService.CountAllUnreadMessages();

            // With nothing unread, or once the app has resumed meanwhile (opening a notification
            // pauses and resumes it at once), no alert is posted and an existing one is left as it is.
            if(unreadCount == 0 || resumes != _resumes)
            {
                return;
            }

            var notificationManager = Application.Context.GetSystemService(Context.NotificationService) as NotificationManager;

            if (notificationManager != null)
            {
                var builder = new Notification.Builder(Application.Context, "brataVik_unread_message_notification_channel")
                    .SetContentTitle("Unread Messages") //Message Title
                    .SetContentText("You have unread messages.") // Message Content
                    .SetSmallIcon(Resource.Mipmap.logo_daldanex_foreground)
                    .SetAutoCancel(true)
                    .SetVisibility(NotificationVisibility.Secret)
                    .SetNumber(unreadCount);

                var notification = builder.Build();
                // The fixed id 0 means each call replaces the previous unread alert instead of
                // adding another.
                notificationManager.Notify(NotificationId, notification);
            }
        }

        public void ResetNotificationCounter()
        {
            _resumes++;
            var notificationManager = Application.Context.GetSystemService(Context.NotificationService) as NotificationManager;

            if (notificationManager != null)
            {
                // Clears every alert this app has posted, both new-message and unread ones.
                notificationManager.CancelAll();
            }
        }
    }
}
