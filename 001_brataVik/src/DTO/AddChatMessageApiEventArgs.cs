using System;
using brataVik.Models;
using EnsureThat;

namespace brataVik.DTO
{
    /// <summary>
    /// Event args for AddChatMessageApi.
    /// PlaceholderChatMessage has the message to add, with null Id if failed.
    /// </summary>
    public class AddChatMessageApiEventArgs : System.EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AddChatMessageApiEventArgs"/> class.
        /// </summary>
        /// <param name="success">Whether the call was successful.</param>
        /// <param name="placeholderChatMessage">The message that was added (or attempted to be added).</param>
        /// <param name="latestMessageId">The latest message ID.</param>
        public AddChatMessageApiEventArgs(bool success, ChatMessage placeholderChatMessage, Guid? latestMessageId)
        {
            // A null message is rejected even on failure, because handlers need the placeholder to
            // update or mark the message.
            Ensure.That(placeholderChatMessage, nameof(placeholderChatMessage)).IsNotNull();

            this.Success = success;
            this.PlaceholderChatMessage = placeholderChatMessage;
            this.LatestMessageId = latestMessageId;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the request was successful.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Gets or sets the placeholder chat message (with id).
        /// </summary>
        public ChatMessage PlaceholderChatMessage { get; set; }

        /// <summary>
        /// Gets or sets the ID of the latest message.
        /// </summary>
        public Guid? LatestMessageId { get; set; }
    }
}
