// Stands in for Prism.Navigation.NavigationParameters (Prism.Forms).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prism.Common;

namespace Prism.Navigation
{
    /// <summary>
    /// Ordered key/value pairs handed to the pages of one navigation; a query string
    /// ("?a=1&amp;b=2") fills it too.
    /// </summary>
    public class NavigationParameters : INavigationParameters
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public NavigationParameters()
        {
        }

        /// <summary>
        /// Internal in this stub, so only the navigation code can build parameters from a query
        /// string; Prism's NavigationParameters offers this constructor publicly.
        /// </summary>
        internal NavigationParameters(string query)
        {
            if (string.IsNullOrWhiteSpace(query))
            {
                return;
            }

            foreach (var pair in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                var key = Uri.UnescapeDataString(parts[0]);
                var value = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : null;
                Add(key, value);
            }
        }

        public void Add(string key, object value) =>
            _entries.Add(new KeyValuePair<string, object>(key, value));

        public bool ContainsKey(string key) =>
            _entries.Any(e => e.Key == key);

        public T GetValue<T>(string key) =>
            ParametersExtensions.TryGetValue(this, key, out T value) ? value : default;

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() =>
            _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() =>
            GetEnumerator();
    }
}
