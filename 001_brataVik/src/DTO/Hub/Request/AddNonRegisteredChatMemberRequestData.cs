/*
 * Request to add a person without an account to a chat room by email address.
 */
using System;

namespace brataVik.DTO.Hub.Request
{
    public class AddNonRegisteredChatMemberRequestData : TargetedRequestData
    {
        public Guid ChatRoomId { get; set; }

        public string EmailAddress { get; set; }
    }
}
