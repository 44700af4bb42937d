// Stands in for Android.Views.ContextThemeWrapper (Mono.Android): a context with a theme; base of Activity.
using Android.Content;

namespace Android.Views
{
    public class ContextThemeWrapper : ContextWrapper
    {
    }
}
