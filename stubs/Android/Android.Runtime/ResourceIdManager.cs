// Stands in for Android.Runtime.ResourceIdManager (Mono.Android): fixes up library resource ids at start.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// Nothing to fix up: the app's resource ids are the only ones, and Resource.designer.cs already holds them.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
