// Stands in for Firebase.Messaging.FirebaseMessaging (Xamarin.Firebase.Messaging): the device's FCM registration token.
using System;
using Android.Gms.Tasks;
using Firebase.Installations;

namespace Firebase.Messaging
{
    public class FirebaseMessaging : Java.Lang.Object
    {
        private readonly object _lock = new object();
        private string _token;

        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        /// <summary>
        /// Stand-in only: raised once, with the token, when it is first made. FCM then hands the new token to the
        /// app's messaging service (FirebaseMessagingService.OnNewToken); the phone stand-in does that.
        /// </summary>
        public static event Action<string> NewToken;

        /// <summary>
        /// The registration token, made on first request and kept for this run of the device.
        /// </summary>
        public Task GetToken()
        {
            bool isNew = false;
            string token;

            lock (_lock)
            {
                if (_token == null)
                {
                    _token = FirebaseInstallations.Id + ":APA91b" + Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
                    isNew = true;
                }

                token = _token;
            }

            if (isNew)
            {
                NewToken?.Invoke(token);
            }

            return new Task(new Java.Lang.JavaString(token));
        }
    }
}
