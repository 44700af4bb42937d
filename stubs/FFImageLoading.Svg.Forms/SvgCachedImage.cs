// Stands in for FFImageLoading.Svg.Forms.SvgCachedImage (FFImageLoading.Svg.Forms): the cached image view for SVG sources.
using FFImageLoading.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
    }
}
