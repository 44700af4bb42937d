using SQLite;
using SQLiteNetExtensions.Attributes;
using System;

namespace brataVik.Models
{
    /// <summary>
    /// ChatRoomInvitee - relates email invited to a chat room.
    /// </summary>
    [Table("chatroominvitees")]
    public class ChatRoomInvitee : BaseModel
    {
        /// <summary>
        ///    Gets or sets the ChatRoomId.
        /// </summary>
        [ForeignKey(typeof(ChatRoom))]
        public Guid ChatRoomId { get; set; }

        /// <summary>
        /// Gets or sets the EmailAddress.
        /// </summary>
        public string EmailAddress { get; set; }
    }
}
