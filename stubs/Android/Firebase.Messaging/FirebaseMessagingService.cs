// Stands in for Firebase.Messaging.FirebaseMessagingService (Xamarin.Firebase.Messaging): the service FCM hands new
// tokens and incoming messages to; the phone stand-in finds the app's subclass and calls it.
using Android.App;

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Service
    {
        public virtual void OnNewToken(string token)
        {
        }

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }
}
