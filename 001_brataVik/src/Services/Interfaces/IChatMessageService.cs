/*
 * Declares the local message store per room. It covers reads, single and bulk adds, a total count,
 * the newest message id, messages after a given id, removal by room and text search.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using brataVik.Models;

namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// Local store of chat messages.
    /// </summary>
    public interface IChatMessageService
    {
        /// <summary>
        /// Returns an ICollection, while GetMessagesByChatRoomIdAsync reads the same room as an
        /// IEnumerable.
        /// </summary>
        Task<ICollection<ChatMessage>> GetAsync(Guid roomId);

        Task AddAsync(ChatMessage chatMessage);

        Task AddRangeAsync(IEnumerable<ChatMessage> messages);

        Task<int> CountAsync();

        /// <summary>
        /// Its Guid? result has the same type as the messageId taken by GetMessagesLaterThanAsync
        /// and as the hub's latestMessageId.
        /// </summary>
        Task<Guid?> GetLatestMessageIdAsync(Guid roomId);

        Task<List<ChatMessage>> GetMessagesLaterThanAsync(Guid roomId, Guid? messageId);

        Task<IEnumerable<ChatMessage>> GetMessagesByChatRoomIdAsync(Guid chatRoomId);

        Task RemoveAllAsync(Guid chatRoomId);

        Task<List<ChatMessage>> SearchAsync(string searchQuery);
    }
}
