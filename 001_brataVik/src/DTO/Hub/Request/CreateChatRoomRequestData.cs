/*
 * Request to create a chat room with a title, a creator, an optional linked referral, and members
 * given as user ids and as emails of non-users.
 */
using System;
using System.Collections.Generic;

namespace brataVik.DTO.Hub.Request
{
    public class CreateChatRoomRequestData : TargetedRequestData
    {
        public Guid CreatedBy { get; set; }

        public string Title { get; set; }

        public Guid? AssociatedReferralId { get; set; }

        /// <summary>
        /// Both member lists start empty, not null.
        /// </summary>
        public ICollection<Guid> UserIds { get; set; } = new List<Guid>();

        public ICollection<string> NonUserEmails { get; set; } = new List<string>();
    }
}
