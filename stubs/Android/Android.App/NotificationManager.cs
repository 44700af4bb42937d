// Stands in for Android.App.NotificationManager (Mono.Android): the device's notification shade and channels,
// which the phone stand-in shows.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.App
{
    public class NotificationManager : Java.Lang.Object
    {
        private static readonly object _lock = new object();
        private static readonly List<Notification> _posted = new List<Notification>();
        private static readonly List<NotificationChannel> _channels = new List<NotificationChannel>();

        /// <summary>
        /// The notifications showing, in the order they were first posted.
        /// </summary>
        public static IReadOnlyList<Notification> Posted
        {
            get
            {
                lock (_lock)
                {
                    return _posted.ToArray();
                }
            }
        }

        public static IReadOnlyList<NotificationChannel> Channels
        {
            get
            {
                lock (_lock)
                {
                    return _channels.ToArray();
                }
            }
        }

        /// <summary>
        /// Raised after the posted notifications change.
        /// </summary>
        public static event Action Changed;

        /// <summary>
        /// Creating an existing channel again only updates its name and description.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (_lock)
            {
                var existing = _channels.FirstOrDefault(c => c.Id == channel.Id);

                if (existing == null)
                {
                    _channels.Add(channel);
                }
                else
                {
                    existing.Name = channel.Name;
                    existing.Description = channel.Description;
                }
            }
        }

        /// <summary>
        /// Posts the notification; one with the same id is replaced in place. As on Android 8+, a notification on a
        /// channel that was never created is not shown.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            var posted = notification.Post(id);

            lock (_lock)
            {
                if (!_channels.Any(c => c.Id == posted.ChannelId))
                {
                    Console.Error.WriteLine($"NotificationManager: no channel \"{posted.ChannelId}\"; notification {id} not posted");
                    return;
                }

                var index = _posted.FindIndex(n => n.Id == id);

                if (index >= 0)
                {
                    _posted[index] = posted;
                }
                else
                {
                    _posted.Add(posted);
                }
            }

            Changed?.Invoke();
        }

        public void Cancel(int id)
        {
            lock (_lock)
            {
                _posted.RemoveAll(n => n.Id == id);
            }

            Changed?.Invoke();
        }

        public void CancelAll()
        {
            lock (_lock)
            {
                _posted.Clear();
            }

            Changed?.Invoke();
        }
    }
}
