/*
 * Provides a XAML markup extension that turns a Source resource name into an SVG image source
 * loaded from this class's assembly.
 */
using FFImageLoading.Svg.Forms;
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace brataVik.Extensions
{
    /// <summary>
    /// Lets XAML supply Source without naming the property.
    /// </summary>
    [ContentProperty("Source")]
    public class SvgImageResourceExtension : IMarkupExtension
    {
        /// <summary>Gets or sets the source.</summary>
        /// <value>The source.</value>
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // Without a Source, the target property receives null.
            if (this.Source == null)
            {
                return null;
            }

            // Source must name a resource embedded in the assembly holding this class.
            return SvgImageSource.FromResource(this.Source, typeof(SvgImageResourceExtension).GetTypeInfo().Assembly);
        }
    }
}
