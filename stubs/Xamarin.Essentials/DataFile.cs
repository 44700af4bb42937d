// Part of the Xamarin.Essentials stand-in (not in the real library): a JSON file of named values in the device's data
// folder, which keeps Preferences, SecureStorage and VersionTracking across restarts of the app.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    internal class DataFile
    {
        private readonly string _fileName;
        private readonly object _locker = new object();

        public DataFile(string fileName)
        {
            _fileName = fileName;
        }

        private string FilePath => Path.Combine(DeviceData.Folder, _fileName);

        public T Get<T>(string key, T defaultValue)
        {
            lock (_locker)
            {
                var token = Read()[key];
                if (token == null || token.Type == JTokenType.Null)
                    return defaultValue;

                return token.ToObject<T>();
            }
        }

        public void Set(string key, JToken value)
        {
            lock (_locker)
            {
                var values = Read();
                values[key] = value;
                Write(values);
            }
        }

        public bool Remove(string key)
        {
            lock (_locker)
            {
                var values = Read();
                var removed = values.Remove(key);
                if (removed)
                    Write(values);

                return removed;
            }
        }

        public void Clear()
        {
            lock (_locker)
                Write(new JObject());
        }

        private JObject Read()
        {
            var path = FilePath;
            return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
        }

        // Written aside and moved into place, so a crash mid-write leaves the last complete file.
        private void Write(JObject values)
        {
            var path = FilePath;
            var temporaryPath = path + ".tmp";
            File.WriteAllText(temporaryPath, values.ToString(Formatting.Indented));
            if (File.Exists(path))
                File.Replace(temporaryPath, path, null);
            else
                File.Move(temporaryPath, path);
        }
    }
}
