/*
 * Chat room summary from the server: title, creator, timestamps, linked case, registered and
 * non-registered members, and unread count. GetHashCode folds most of these into one value and
 * hashes each member collection with the GetEnumerableHashCode extension, so a change in members,
 * title, latest message time, unread count or case changes the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using brataVik.Extensions;

namespace brataVik.DTO.Hub.Response
{
    public class ChatRoomResponseData
    {
        public Guid ChatRoomId { get; set; }

        public string Title { get; set; }

        public Guid CreatedByUserId { get; set; }

        public DateTime CreatedOn { get; set; }

        public DateTime? LatestMessageCreatedOn { get; set; }

        public DaldanexCaseData AssociatedCase { get; set; }

        public ICollection<Guid> RegisteredChatUsers { get; set; }

        public ICollection<string> NonRegisteredChatUsers { get; set; }

        public int UnreadMessageCount { get; set; }

        public override int GetHashCode()
        {
            var userIdsHashCode = 0;
            // A null list and an empty list both contribute 0, so they hash the same.
            if (RegisteredChatUsers?.Any() == true)
            {
                userIdsHashCode = RegisteredChatUsers.GetEnumerableHashCode();
            }

            var notUserHashCode = 0;
            if (NonRegisteredChatUsers?.Any() == true)
            {
                notUserHashCode = NonRegisteredChatUsers.GetEnumerableHashCode();
            }

            // CreatedByUserId and CreatedOn do not take part in the hash.
            return HashCode.Combine(ChatRoomId, Title, LatestMessageCreatedOn, UnreadMessageCount, AssociatedCase, userIdsHashCode, notUserHashCode);
        }
    }
}
