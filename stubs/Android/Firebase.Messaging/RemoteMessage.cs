// Stands in for Firebase.Messaging.RemoteMessage (Xamarin.Firebase.Messaging): an FCM message, its data pairs and
// its notification part.
using System.Collections.Generic;

namespace Firebase.Messaging
{
    public class RemoteMessage : Java.Lang.Object
    {
        private readonly Notification _notification;

        /// <summary>
        /// Stand-in only: the message as the phone stand-in's push gives it. The keys "title" and "body" make the
        /// notification part (as a hub sends them in FCM's notification block); the other pairs are the data. Without
        /// either key it is a data-only message and GetNotification returns null.
        /// </summary>
        public RemoteMessage(IDictionary<string, string> data)
        {
            Data = new Dictionary<string, string>(data);

            var hasTitle = Data.TryGetValue("title", out var title);
            var hasBody = Data.TryGetValue("body", out var body);

            if (hasTitle || hasBody)
            {
                Data.Remove("title");
                Data.Remove("body");
                _notification = new Notification(title, body);
            }
        }

        public IDictionary<string, string> Data { get; }

        public Notification GetNotification()
        {
            return _notification;
        }

        public class Notification : Java.Lang.Object
        {
            internal Notification(string title, string body)
            {
                Title = title;
                Body = body;
            }

            public string Title { get; }
            public string Body { get; }
        }
    }
}
