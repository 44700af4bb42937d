// Stands in for Prism.Navigation.INavigationParameters (Prism.Forms).
using System.Collections.Generic;

namespace Prism.Navigation
{
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);

        bool ContainsKey(string key);

        /// <summary>
        /// The value under the key converted to T; default(T) when the key is missing.
        /// </summary>
        T GetValue<T>(string key);
    }
}
