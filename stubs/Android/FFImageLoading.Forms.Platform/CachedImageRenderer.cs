// Stands in for FFImageLoading.Forms.Platform.CachedImageRenderer (Xamarin.FFImageLoading.Forms, Android build): the
// Android renderer of CachedImage and its start-up hooks.
namespace FFImageLoading.Forms.Platform
{
    public class CachedImageRenderer
    {
        /// <summary>
        /// Registers the image renderer; nothing is rendered on the phone stand-in, so there is nothing to register.
        /// </summary>
        public static void Init(bool? enableFastRenderer)
        {
        }

        /// <summary>
        /// Lets Forms' own Image views load through FFImageLoading; nothing to hook without native views.
        /// </summary>
        public static void InitImageViewHandler()
        {
        }
    }
}
