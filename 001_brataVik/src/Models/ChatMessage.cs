using brataVik.Attributes;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;

namespace brataVik.Models
{
    /// <summary>
    /// ChatMessage
    /// </summary>
    [Table("chatmessages")]
    public class ChatMessage : BaseModel
    {
        /// <summary>
        /// Gets or sets the ChatRoomId.
        /// </summary>
        [ForeignKey(typeof(ChatRoom))]
        public Guid ChatRoomId { get; set; }

        /// <summary>
        /// Gets or sets the UserId.
        /// </summary>
        public Guid? UserId { get; set; }

        /// <summary>
        /// Gets or sets the Content.
        /// </summary>
        [MaxLengthLarge, Indexed]
        public string Content { get; set; }

        /// <summary>
        /// Gets or sets the CreatedOn date.
        /// </summary>
        [Indexed]
        public DateTime CreatedOnUtc { get; set; }

        /// <summary>
        /// Gets or sets the sender.
        /// </summary>
        [Ignore]
        public Contact Contact { get; set; }

        /// <summary>
        /// Gets the local CreatedOn date (converts from UTC to local).
        /// </summary>
        [Ignore]
        public DateTime CreatedOnLocal => this.CreatedOnUtc.ToLocalTime();

        /// <summary>
        /// Gets or sets the command ID.
        /// </summary>
        [Ignore]
        public Guid? CommandId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether messages is an DALDANEX command.
        /// </summary>
        [Ignore]
        public bool IsInProgressDaldanexCommandRequest { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether message is first in group.
        /// </summary>
        [Ignore]
        public bool IsFirstWithinGroup { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether message sent by current user.
        /// </summary>
        [Ignore]
        public bool IsSentByCurrentUser { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether message is still sending.
        /// </summary>
        [Ignore]
        public bool IsSendInProgress { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the save of this message failed.
        /// </summary>
        [Ignore]
        public bool SaveFailed { get; set; }
    }
}
