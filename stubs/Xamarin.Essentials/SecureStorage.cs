// Stands in for Xamarin.Essentials.SecureStorage (Xamarin.Essentials): the app's secrets, kept in secure_storage.json
// in the device's data folder (the folder is the phone's private storage; nothing is encrypted here).
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private static readonly DataFile _file = new DataFile("secure_storage.json");

        public static Task<string> GetAsync(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException(nameof(key));

            return Task.FromResult(_file.Get<string>(key, null));
        }

        public static Task SetAsync(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException(nameof(key));

            if (value == null)
                throw new ArgumentNullException(nameof(value));

            _file.Set(key, value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key) => _file.Remove(key);

        public static void RemoveAll() => _file.Clear();
    }
}
