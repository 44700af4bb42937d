// Stands in for Android.Text.Method.LinkMovementMethod (Mono.Android): makes the links in a TextView tappable.
namespace Android.Text.Method
{
    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }
}
