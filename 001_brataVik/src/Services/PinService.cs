/*
 * Reads, writes and deletes the PIN under a single secure storage key. Whether a PIN is enabled is
 * taken from whether that key holds a non-empty value.
 */
using System.Threading.Tasks;
using EnsureThat;
using brataVik.Constants;
using brataVik.Services.Interfaces;

namespace brataVik.Services
{
    /// <summary>
    /// Keeps the user's PIN in secure storage; a PIN is enabled exactly when one is stored.
    /// </summary>
    public class PinService : IPinService
    {
        private readonly ISecureStorageService _secureStorageService;

        public PinService(ISecureStorageService secureStorageService)
        {
            _secureStorageService = EnsureArg.IsNotNull(secureStorageService, nameof(secureStorageService));
        }

        public async Task<bool> IsPinEnabled()
        {
            return !string.IsNullOrEmpty(await GetPin());
        }

        public async Task<string> GetPin()
        {
            return await _secureStorageService.Get(AppConstants.SecureStorage.UserPin);
        }

        public async Task SetPin(string pin)
        {
            // A null or empty PIN throws, so SetPin can never store a value that IsPinEnabled
            // would read as disabled.
            EnsureArg.IsNotNullOrEmpty(pin, nameof(pin));

            await _secureStorageService.Set(AppConstants.SecureStorage.UserPin, pin);
        }

        public void DeletePin()
        {
            _secureStorageService.Remove(AppConstants.SecureStorage.UserPin);
        }
    }
}
