using System;
using System.Threading;
using System.Threading.Tasks;
using brataVik.DTO.Hub.Response;
using brataVik.DTO.Navigation;

namespace brataVik.Services.Interfaces
{
    public interface IChatRoomHubService
    {
        /// <summary>
        /// Raised when a refresh stored changed rooms.
        /// </summary>
        event EventHandler RefreshChatRoomPageEvent;

        /// <summary>
        /// Polls the hub for the current host's rooms until the token is cancelled.
        /// </summary>
        Task RefreshChatRooms(CancellationToken cancellationToken);

        /// <summary>
        /// Stores the rooms of the given host as the hub returns them; false when the hub call
        /// fails.
        /// </summary>
        Task<bool> GetChatRoomsFromServerAsync(string targetIdentifier);

        Task<ApiResponseData<ChatRoomsResponseData>> CreateChatRoomInHubAsync(ChatRoomCreateNavigationData chatRoomCreateData);

        Task StoreChatRoomLocallyAsync(ChatRoomCreateNavigationData chatRoomCreateData, Guid chatRoomId);
    }
}
