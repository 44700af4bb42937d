using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using brataVik.Models;

namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// What the messages page needs from the local store and the hub, in one place.
    /// </summary>
    public interface IMessagesPageService
    {
        Task FetchChatRoomUsers(Guid roomId);

        Task<int> GetMemberCountAsync(Guid roomId);

        Task<ChatRoom> GetChatRoomAsync(Guid roomId);

        Task<IEnumerable<ChatMessage>> GetMessagesFromLocalAsync(Guid roomId);

        Task<IEnumerable<ChatMessage>> GetNewMessagesAsync(Guid roomId, Guid? latestMessageId);

        /// <summary>
        /// A placeholder for a message being sent, shown until the hub answers.
        /// </summary>
        Task<ChatMessage> GetInProgressMessageAsync(Guid roomId, string text);

        Task<string> GetChatCommandTextAsync(Guid chatCommandId);
    }
}
