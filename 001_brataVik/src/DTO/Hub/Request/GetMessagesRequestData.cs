/*
 * Asks for a room's messages, with an optional latest message id.
 */
using System;

namespace brataVik.DTO.Hub.Request
{
    public class GetMessagesRequestData : TargetedRequestData
    {
        public Guid ChatRoomId { get; set; }

        public Guid? LatestMessageId { get; set; }
    }
}
