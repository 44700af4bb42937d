// Stands in for Android.App.Notification (Mono.Android): a notification as built, and as posted (with its id).
using Android.Content;

namespace Android.App
{
    /// <summary>
    /// Holds the fields a builder sets, copied on Build and again when posted; unlike Android's
    /// Notification, this stub stores the posted id in Id, which Android keeps with the posting and
    /// not on the object.
    /// </summary>
    public class Notification : Java.Lang.Object
    {
        private Notification()
        {
        }

        /// <summary>
        /// The id it was posted with (set by NotificationManager.Notify).
        /// </summary>
        public int Id { get; private set; }
        public string ChannelId { get; private set; }
        public string Title { get; private set; }
        public string Text { get; private set; }
        public int SmallIcon { get; private set; }
        public bool AutoCancel { get; private set; }
        public PendingIntent ContentIntent { get; private set; }
        public NotificationVisibility Visibility { get; private set; }
        public int Number { get; private set; }

        internal Notification Post(int id)
        {
            var posted = (Notification)MemberwiseClone();
            posted.Id = id;
            return posted;
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Notification _notification = new Notification();

            /// <summary>
            /// The context is ignored in this stub, unlike Android's builder, which keeps it.
            /// </summary>
            public Builder(Context context, string channelId)
            {
                _notification.ChannelId = channelId;
            }

            public Builder SetContentTitle(string title)
            {
                _notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                _notification.Text = text;
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                _notification.SmallIcon = icon;
                return this;
            }

            /// <summary>
            /// Opening the notification also removes it.
            /// </summary>
            public Builder SetAutoCancel(bool autoCancel)
            {
                _notification.AutoCancel = autoCancel;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                _notification.ContentIntent = intent;
                return this;
            }

            public Builder SetVisibility(NotificationVisibility visibility)
            {
                _notification.Visibility = visibility;
                return this;
            }

            public Builder SetNumber(int number)
            {
                _notification.Number = number;
                return this;
            }

            public Notification Build()
            {
                return (Notification)_notification.MemberwiseClone();
            }
        }
    }
}
