// Stands in for Android.App.Application (Mono.Android): the app's process-wide context.
using Android.Content;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        private static readonly Application _application = new Application();

        /// <summary>
        /// The application context: one per process, whatever activity is running.
        /// </summary>
        public static Context Context => _application;
    }
}
