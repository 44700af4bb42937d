// Stands in for Android.OS.Bundle (Mono.Android): a map of string keys to values (saved state, intent extras).
using System.Collections.Generic;

namespace Android.OS
{
    /// <summary>
    /// Stores string values only, unlike Android's Bundle, which holds many value types.
    /// </summary>
    public sealed class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, string> _values;

        public Bundle()
        {
            _values = new Dictionary<string, string>();
        }

        public Bundle(Bundle b)
        {
            _values = new Dictionary<string, string>(b._values);
        }

        public void PutString(string key, string value)
        {
            _values[key] = value;
        }

        public string GetString(string key)
        {
            return _values.TryGetValue(key, out var value) ? value : null;
        }

        public bool ContainsKey(string key)
        {
            return _values.ContainsKey(key);
        }

        public ICollection<string> KeySet()
        {
            return new List<string>(_values.Keys);
        }

        public void PutAll(Bundle bundle)
        {
            foreach (var pair in bundle._values)
            {
                _values[pair.Key] = pair.Value;
            }
        }

        public void Clear()
        {
            _values.Clear();
        }
    }
}
