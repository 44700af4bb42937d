/*
 * Declares the membership store. Each ChatRoomContacts row pairs a room id with a contact id, and
 * the store offers add, remove, removal per room and lookups in both directions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using brataVik.Models;

namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// Local store of which registered users are in which chat rooms.
    /// </summary>
    public interface IChatRoomContactsService
    {
        Task AddAsync(ChatRoomContacts chatRoomContacts);

        Task RemoveAsync(ChatRoomContacts chatRoomContacts);

        Task RemoveAllByChatRoomIdAsync(Guid chatRoomId);

        Task<ChatRoomContacts> GetAsync(Guid chatRoomId, Guid contactId);

        Task<IEnumerable<Guid>> GetContactIdsInChatRoomAsync(Guid chatRoomId);

        /// <summary>
        /// Takes many room ids at once and returns contact ids, the type that
        /// ContactService.SearchByNameAsync accepts as its id set.
        /// </summary>
        Task<IEnumerable<Guid>> GetContactIdsForChatRoomsAsync(IEnumerable<Guid> chatRoomIds);

        /// <summary>
        /// The room id set, of the type ChatRoomService.GetAllIdsForTargetHostAsync returns, bounds
        /// which rooms are returned.
        /// </summary>
        Task<IEnumerable<Guid>> GetChatRoomIdsByContactIdAsync(Guid contactId, IEnumerable<Guid> roomIdsForTargetHost);

        Task<int> GetCountForChatRoomAsync(Guid chatRoomId);
    }
}
