/*
 * Declares hub calls for one room's messages, plus three events that tell listeners to refresh the
 * page, add a message or handle an invalid room.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using brataVik.DTO;
using brataVik.Models;

namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// Exchanges a chat room's messages with the hub.
    /// </summary>
    public interface IChatMessageHubService
    {
        event EventHandler RefreshChatMessagesPageEvent;

        event EventHandler<AddChatMessageApiEventArgs> AddChatMessageEvent;

        event EventHandler InvalidChatRoomEvent;

        /// <summary>
        /// The CancellationToken lets the caller stop the refresh.
        /// </summary>
        Task RefreshChatMessagesAsync(Guid roomId, CancellationToken cancellationToken);

        /// <summary>
        /// targetIdentifier may be left out, and then it is null.
        /// </summary>
        Task<GetChatMessagesResult> GetChatMessagesAsync(Guid roomId, string targetIdentifier = null);

        Task SendChatMessageAsync(Guid roomId, ChatMessage chatMessage);
    }
}
