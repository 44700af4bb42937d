using System.Threading.Tasks;

namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// Periodic upkeep of the local database.
    /// </summary>
    public interface IDatabaseMaintenance
    {
        Task CheckAndPerform();
    }
}
