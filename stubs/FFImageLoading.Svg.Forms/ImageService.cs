// Stands in for FFImageLoading.ImageService (FFImageLoading): the app only imports the namespace; the loader is not called.
namespace FFImageLoading
{
    public class ImageService
    {
    }
}
