/*
 * Declares the invitee store, where a row is found by room id and e-mail address. It also offers
 * add, remove, removal per room, the addresses and count for a room, and a search by address.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using brataVik.Models;

namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// Local store of people invited to chat rooms by e-mail.
    /// </summary>
    public interface IChatRoomInviteeService
    {
        Task AddAsync(ChatRoomInvitee chatRoomInvitee);

        Task Remove(ChatRoomInvitee chatRoomInvitee);

        Task RemoveAllByChatRoomIdAsync(Guid chatRoomId);

        /// <summary>
        /// Finds an invitee by the pair of room id and address, not by its own id.
        /// </summary>
        Task<ChatRoomInvitee> GetAsync(Guid chatRoomId, string inviteeEmailAddress);

        Task<List<string>> GetInviteesForChatRoomAsync(Guid chatRoomId);

        Task<int> GetCountForChatRoomAsync(Guid chatRoomId);

        /// <summary>
        /// Looks only in the rooms whose ids are passed in roomIdsForTargetHost.
        /// </summary>
        Task<IEnumerable<ChatRoomInvitee>> SearchByEmailAddressAsync(string emailAddress, IEnumerable<Guid> roomIdsForTargetHost);
    }
}
