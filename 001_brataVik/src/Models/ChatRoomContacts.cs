using SQLite;
using SQLiteNetExtensions.Attributes;
using System;

namespace brataVik.Models
{
    /// <summary>
    /// ChatRoomContacts - relates a user to a chat room.
    /// </summary>
    [Table("chatroomcontacts")]
    public class ChatRoomContacts : BaseModel
    {
        /// <summary>
        ///    Gets or sets the ChatRoomId.
        /// </summary>
        [ForeignKey(typeof(ChatRoom))]
        public Guid ChatRoomId { get; set; }
         
        /// <summary>
        /// Gets or sets the UserId.
        /// </summary>
        [ForeignKey(typeof(Contact))]
        public Guid UserId { get; set; }
    }
}
