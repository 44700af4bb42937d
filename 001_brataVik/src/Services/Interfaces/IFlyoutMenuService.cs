/*
 * Declares the menu's data source. Initialize takes the host list, SetHost and UnsetHost change
 * the chosen host, and Get returns the FlyoutMenuData.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using brataVik.DTO.Navigation;
using brataVik.Models;

namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// Holds what the flyout menu shows.
    /// </summary>
    public interface IFlyoutMenuService
    {
        Task<FlyoutMenuData> Get();

        void Initialize(IList<TargetHostEnvironment> targetHostEnvironments);

        Task SetHost(TargetHostEnvironment targetHost);

        void UnsetHost();
    }
}
