/*
 * Sends a chat command id for a room, with an optional latest message id.
 */
using System;

namespace brataVik.DTO.Hub.Request
{
    public class SendChatCommandRequestData : TargetedRequestData
    {
        public Guid ChatRoomId { get; set; }

        public Guid? LatestMessageId { get; set; }

        public Guid CommandId { get; set; }
    }
}
