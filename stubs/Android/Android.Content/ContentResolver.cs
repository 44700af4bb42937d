// Stands in for Android.Content.ContentResolver (Mono.Android): the handle Settings.Secure reads through.
namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
    }
}
