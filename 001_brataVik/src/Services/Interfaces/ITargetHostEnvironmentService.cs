using System.Collections.Generic;
using System.Threading.Tasks;
using brataVik.Models;

namespace brataVik.Services.Interfaces
{
    public interface ITargetHostEnvironmentService
    {
        /// <summary>
        /// Replaces the stored hosts with the given ones.
        /// </summary>
        Task AddAllAsync(IEnumerable<TargetHostEnvironment> targetHostEnvironments);

        Task<IEnumerable<TargetHostEnvironment>> GetAllAsync();

        Task<int> GetCount();

        /// <summary>
        /// The identifier of the host kept in secure storage under "target_host"; null when no
        /// host is chosen.
        /// </summary>
        Task<string> GetCurrentTargetHostIdentifierAsync();

        /// <summary>
        /// Null when no stored host has this identifier.
        /// </summary>
        Task<TargetHostEnvironment> GetTargetHostEnvironmentByIdentifierAsync(string targetIdentifier);

        string GetHostLogoPath(TargetHostEnvironment targetHostEnvironment);

        Task<int> CountUnreadMessages(string targetIdentifier);

        Task<int> CountAllUnreadMessages();

        /// <summary>
        /// Null when no stored host has this identifier.
        /// </summary>
        Task<TargetHostEnvironment> UpdateUnreadMessageCountAsync(string targetIdentifier, int count);
    }
}
