/*
 * One chat message with its room, id, text and creation time; the user id is optional.
 */
using System;

namespace brataVik.DTO.Hub.Response
{
    public class MessageResponseData
    {
        public Guid ChatRoomId { get; set; }

        public Guid MessageId { get; set; }

        public string Content { get; set; }

        public DateTime CreatedOn { get; set; }

        public Guid? UserId { get; set; }
    }
}
