/*
 * Request to post a text message to a chat room, with an optional latest message id.
 */
using System;

namespace brataVik.DTO.Hub.Request
{
    public class AddMessageRequestData : TargetedRequestData
    {
        public Guid ChatRoomId { get; set; }

        public Guid? LatestMessageId { get; set; }

        public string Message { get; set; }
    }
}
