/*
 * Declares one asynchronous tracking call, for memory pressure.
 */
using System.Threading.Tasks;

namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// Analytics events.
    /// </summary>
    public interface IAppCenterEventService
    {
        Task TrackMemoryPressure();
    }
}
