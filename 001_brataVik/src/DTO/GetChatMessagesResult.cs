namespace brataVik.DTO
{
    /// <summary>
    /// Messages result.
    /// </summary>
    public class GetChatMessagesResult
    {
        /// <summary>
        /// Gets or sets a value indicating whether the retrieval was successful.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the retrieval has new messages.
        /// </summary>
        public bool HasNewMessages { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the room is invalid or deleted.
        /// </summary>
        public bool IsInvalidChatRoom { get; set; }
    }
}
