// Stands in for Android.Views.WindowManagerLayoutParams (Mono.Android): a window's attributes.
namespace Android.Views
{
    public class WindowManagerLayoutParams : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; set; }
    }
}
