// Stands in for Android.App.NotificationVisibility (Mono.Android): what a notification shows on the lock screen.
namespace Android.App
{
    public enum NotificationVisibility
    {
        Secret = -1,
        Private = 0,
        Public = 1
    }
}
