using System.Threading.Tasks;

namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// Removes the app's stored data.
    /// </summary>
    public interface IDataDeleter
    {
        void DeleteAppData();

        void DeleteTargetHostEnvironment();

        Task DeleteLocalDatabaseAsync();

        void ClearSecureStorage();
    }
}
