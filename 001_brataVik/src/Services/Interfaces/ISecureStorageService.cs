using System.Threading.Tasks;

namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// Key/value access to the device's secure storage.
    /// </summary>
    public interface ISecureStorageService
    {
        Task<string> Get(string key);

        Task Set(string key, string value);

        void Remove(string key);

        void RemoveAll();
    }
}
