using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using brataVik.Models;

namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// Local store of chat rooms; "for target host" means the rooms of the host currently chosen.
    /// </summary>
    public interface IChatRoomService
    {
        Task<int> CountAllAsync();

        Task<bool> ExistsAsync(Guid chatRoomId);

        /// <summary>
        /// Null when the room is not stored.
        /// </summary>
        Task<ChatRoom> GetAsync(Guid chatRoomId);

        Task UpdateAsync(ChatRoom chatRoom);

        Task<IEnumerable<ChatRoom>> GetAllForTargetHostAsync();

        Task<IEnumerable<ChatRoom>> SearchByTitle(string title);

        Task<IEnumerable<Guid>> GetAllIdsForTargetHostAsync();

        /// <summary>
        /// The rooms of the current host linked to the case with this referral id.
        /// </summary>
        Task<IEnumerable<ChatRoom>> GetAllByAssociatedCaseId(Guid referralId);
    }
}
