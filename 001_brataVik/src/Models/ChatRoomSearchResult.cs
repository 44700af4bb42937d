using System;

namespace brataVik.Models
{
    /// <summary>
    /// ChatRoomSearchResult
    /// </summary>
    public class ChatRoomSearchResult : Searchable
    {
        /// <summary>
        /// Gets or sets the room title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the chatroom ID.
        /// </summary>
        public Guid ChatRoomId { get; set; }
    }
}
