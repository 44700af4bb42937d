/*
 * Declares the local alerts posted for a pushed message and for unread messages, and their reset.
 */
using Firebase.Messaging;

namespace brataVik.Droid.PlatformServices.Interfaces
{
    public interface ILocalNotificationService
    {
        void SendNewMessageLocalNotification(RemoteMessage message);
        void SendUnreadMessageLocalNotification();
        void ResetNotificationCounter();
    }
}
