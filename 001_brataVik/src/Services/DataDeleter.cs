/*
 * Removes stored user state on request: the user token and the training-environment preference,
 * the chosen target host with its training flag, the whole local database, or every secure storage
 * entry. Each method runs on its own, and DeleteAppData reuses DeleteTargetHostEnvironment so a
 * full reset also clears the host choice.
 */
using System.Threading.Tasks;
using EnsureThat;
using brataVik.Constants;
using brataVik.Services.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace brataVik.Services
{
    public class DataDeleter : IDataDeleter
    {
        private readonly ILocalDatabaseService _localDatabaseService;
        private readonly ISecureStorageService _secureStorageService;

        public DataDeleter(ILocalDatabaseService localDatabaseService, ISecureStorageService secureStorageService)
        {
            _localDatabaseService = EnsureArg.IsNotNull(localDatabaseService, nameof(localDatabaseService));
            _secureStorageService = EnsureArg.IsNotNull(secureStorageService, nameof(secureStorageService));
        }

        public void DeleteAppData()
        {
            _secureStorageService.Remove(AppConstants.SecureStorage.UserToken);
            Preferences.Remove(AppConstants.UserPreferences.IncludeTrainingEnvironments);

            // A full app-data reset also forgets the selected host, so the next session starts
            // without one.
            DeleteTargetHostEnvironment();
        }

        public void DeleteTargetHostEnvironment()
        {
            _secureStorageService.Remove(AppConstants.SecureStorage.TargetHost);
            // The flag is set to false rather than removed, so later lookups of this property
            // still find a value.
            Application.Current.Properties[AppConstants.ApplicationProperties.SiteTypeTraining] = false;
        }

        public async Task DeleteLocalDatabaseAsync()
        {
            await _localDatabaseService.DeleteAllDataAsync();
        }

        public void ClearSecureStorage()
        {
            _secureStorageService.RemoveAll();
        }
    }
}
