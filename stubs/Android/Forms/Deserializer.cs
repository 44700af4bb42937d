// Stands in for Xamarin.Forms.Platform.Android's Deserializer: Application.Properties kept in the phone's data folder.
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal class Deserializer : IDeserializer
    {
        private const string PropertyStoreFile = "PropertyStore.forms";

        private static string StorePath => Path.Combine(DeviceData.Folder, PropertyStoreFile);

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> properties = new Dictionary<string, object>();
            if (File.Exists(StorePath))
            {
                using (var stream = File.OpenRead(StorePath))
                {
                    // An unreadable store throws here, while Xamarin.Forms catches the error and
                    // gives no properties.
                    if (stream.Length > 0)
                        properties = (IDictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>)).ReadObject(stream);
                }
            }
            return Task.FromResult(properties);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            var temp = StorePath + ".tmp";
            using (var stream = File.Create(temp))
            {
                new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(stream, new Dictionary<string, object>(properties));
            }
            File.Move(temp, StorePath, true);
            return Task.CompletedTask;
        }
    }
}
