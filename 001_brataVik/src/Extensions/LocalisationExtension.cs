/*
 * Markup extension that resolves its Key against the AppResources string table for the current UI
 * culture. A key with no entry comes back as itself, so a missing string shows its key instead of
 * empty text.
 */
using System;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace brataVik.Extensions
{
    /// <summary>
    /// Looks up a display string by key in the app's string resources (Resources/AppResources.resx).
    /// </summary>
    [ContentProperty(nameof(Key))]
    public class LocalisationExtension : IMarkupExtension<string>
    {
        /// <summary>
        /// Static, so one resource manager serves every use of the extension.
        /// </summary>
        private static readonly ResourceManager Strings =
            new ResourceManager("brataVik.Resources.AppResources", typeof(LocalisationExtension).GetTypeInfo().Assembly);

        public string Key { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider)
        {
            return Strings.GetString(Key) ?? Key;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
