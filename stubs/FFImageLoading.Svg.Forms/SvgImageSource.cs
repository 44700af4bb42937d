// Stands in for FFImageLoading.Svg.Forms.SvgImageSource (FFImageLoading.Svg.Forms): an image source for an SVG file,
// here an embedded resource read through Xamarin.Forms' own resource image source.
using System.Reflection;
using Xamarin.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgImageSource : ImageSource
    {
        private const string ResourceScheme = "resource://";

        public SvgImageSource(ImageSource imageSource)
        {
            ImageSource = imageSource;
        }

        /// <summary>
        /// The source the SVG data is read from.
        /// </summary>
        public ImageSource ImageSource { get; }

        public override bool IsEmpty => ImageSource == null || ImageSource.IsEmpty;

        /// <summary>
        /// The SVG embedded in <paramref name="resolvingAssembly"/> under the manifest name <paramref name="resource"/>
        /// (a "resource://" prefix is allowed).
        /// </summary>
        public static new SvgImageSource FromResource(string resource, Assembly resolvingAssembly = null)
        {
            if (resource.StartsWith(ResourceScheme))
                resource = resource.Substring(ResourceScheme.Length);

            return new SvgImageSource(ImageSource.FromResource(resource, resolvingAssembly ?? Assembly.GetCallingAssembly()));
        }
    }
}
