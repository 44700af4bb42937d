// Stands in for Android.Content.PM.Permission (Mono.Android): a runtime permission's grant result.
namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}
