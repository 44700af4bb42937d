// Stands in for Android.Views.Window (Mono.Android): the activity's window and its flags.
namespace Android.Views
{
    public class Window : Java.Lang.Object
    {
        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();

        /// <summary>
        /// Sets the flags under the mask and keeps the others.
        /// </summary>
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask)
        {
            Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
        }
    }
}
