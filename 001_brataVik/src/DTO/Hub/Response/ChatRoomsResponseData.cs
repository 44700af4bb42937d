using System.Collections.Generic;

namespace brataVik.DTO.Hub.Response
{
    /// <summary>
    /// Room list plus unread counts; ChatRooms defaults to empty, not null.
    /// </summary>
    public class ChatRoomsResponseData : BaseResponseData
    {
        public int UnreadMessageCount { get; set; }

        public int TotalUnreadMessageCount { get; set; }

        public IEnumerable<ChatRoomResponseData> ChatRooms { get; set; } = new List<ChatRoomResponseData>();
    }
}
