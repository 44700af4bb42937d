/*
 * Identifies the chat room to show, with an optional command id.
 */
using System;

namespace brataVik.DTO.Navigation
{
    public class ChatRoomNavigationData : IAppNavigationData
    {
        public Guid RoomId { get; set; }

        public Guid? CommandId { get; set; }
    }
}
