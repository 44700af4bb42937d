// Stands in for Android.Graphics.Drawables.Drawable (Mono.Android); the head imports the namespace only.
namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
    }
}
