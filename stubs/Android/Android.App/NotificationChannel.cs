// Stands in for Android.App.NotificationChannel (Mono.Android): a channel notifications are posted on.
namespace Android.App
{
    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; set; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }
}
