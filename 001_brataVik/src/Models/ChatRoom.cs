using brataVik.Attributes;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;

namespace brataVik.Models
{
    /// <summary>
    /// ChatRoom
    /// </summary>
    [Table("chatrooms")]
    public class ChatRoom : BaseModel
    {
        /// <summary>
        /// Gets or sets the Title.
        /// </summary>
        [MaxLengthSmall, Indexed]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the TargetIdentifier (i.e. ICI10246TC).
        /// </summary>
        [MaxLengthSmall, Indexed]
        public string TargetIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the Creator (user Id).
        /// </summary>
        [ForeignKey(typeof(Contact))]
        public Guid CreatedBy { get; set; }

        /// <summary>
        /// Gets or sets the CreatedOn date.
        /// </summary>
        public DateTime CreatedOnUtc { get; set; }

        /// <summary>
        /// Gets or sets the AssociatedCaseId (Reference ID of the Case/Referral).
        /// </summary>
        [ForeignKey(typeof(AssociatedCase))]
        public Guid? AssociatedCaseId { get; set; }

        /// <summary>
        /// Gets or sets the CreatedOn date of the latest message in this room, from server.
        /// </summary>
        public DateTime? ServerLatestMessageCreatedOn { get; set; }

        /// <summary>
        /// Gets or sets the number of unread messages in this room.
        /// </summary>
        public int UnreadMessageCount { get; set; }

        /// <summary>
        /// Gets a flag indicating whether any messages in this room are unread.
        /// </summary>
        [Ignore]
        public bool HasUnreadMessages => this.UnreadMessageCount > 0;
    }
}
