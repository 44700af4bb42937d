/*
 * Request to remove members from a room by user id and by non-user email; both arrays default to
 * null.
 */
using System;

namespace brataVik.DTO.Hub.Request
{
    public class DeleteChatMemberRequestData : TargetedRequestData
    {
        public Guid ChatRoomId { get; set; }

        public Guid[] UserIds { get; set; }

        public string[] NonUserEmails { get; set; }
    }
}
