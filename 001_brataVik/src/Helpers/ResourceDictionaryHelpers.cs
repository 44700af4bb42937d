using Xamarin.Forms;

namespace brataVik.Helpers
{
    /// <summary>
    /// Resource Dictionary Helpers
    /// </summary>
    public static class ResourceDictionaryHelpers
    {
        /// <summary>
        /// Gets a style from merged Resource Dictionary by key.
        /// </summary>
        /// <param name="resourceKey">The resource key.</param>
        /// <returns>The style.</returns>
        public static Style GetStyleFromMergedDictionary(string resourceKey)
        {
            // Only a Style stored under the key is returned. A missing key or a value of another
            // type gives null.
            if (Application.Current.Resources.TryGetValue(resourceKey, out var value) && value is Style style)
            {
                return style;
            }

            return null;
        }
    }
}
