// Stands in for Android.Content.Context (Mono.Android): access to system services, the content resolver and themes.
namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";

        private static readonly Android.App.NotificationManager _notificationManager = new Android.App.NotificationManager();
        private static readonly ContentResolver _contentResolver = new ContentResolver();

        public virtual ContentResolver ContentResolver => _contentResolver;

        /// <summary>
        /// The one device-wide service for the name, or null for a service this device does not have.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            return name == NotificationService ? _notificationManager : null;
        }

        public abstract void SetTheme(int resid);
    }
}
