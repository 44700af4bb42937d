// Stands in for Xamarin.Essentials.Preferences (Xamarin.Essentials): the app's key/value settings, kept in
// preferences.json in the device's data folder.
using System;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly DataFile _file = new DataFile("preferences.json");

        public static string Get(string key, string defaultValue) => _file.Get(CheckKey(key), defaultValue);

        public static bool Get(string key, bool defaultValue) => _file.Get(CheckKey(key), defaultValue);

        // As on Android, setting a null string removes the key.
        public static void Set(string key, string value)
        {
            if (value == null)
                _file.Remove(CheckKey(key));
            else
                _file.Set(CheckKey(key), value);
        }

        public static void Set(string key, bool value) => _file.Set(CheckKey(key), value);

        public static void Remove(string key) => _file.Remove(CheckKey(key));

        public static void Clear() => _file.Clear();

        private static string CheckKey(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException(nameof(key));

            return key;
        }
    }
}
