// Stands in for Android.App.Service (Mono.Android): base of the app's background services.
using Android.Content;

namespace Android.App
{
    public class Service : ContextWrapper
    {
    }
}
