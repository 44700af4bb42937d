/*
 * Sets a new title for the chat room with the given id.
 */
using System;

namespace brataVik.DTO.Hub.Request
{
    public class UpdateChatRoomTitleRequestData : TargetedRequestData
    {
        public Guid ChatRoomId { get; set; }

        public string Title { get; set; }
    }
}
