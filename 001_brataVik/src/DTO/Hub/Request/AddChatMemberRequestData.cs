/*
 * Request to add one registered user to a chat room, with inherited target identifiers.
 */
using System;

namespace brataVik.DTO.Hub.Request
{
    public class AddChatMemberRequestData : TargetedRequestData
    {
        public Guid ChatRoomId { get; set; }

        public Guid UserId { get; set; }
    }
}
