using System;
using System.Collections.Generic;
using brataVik.Constants;

namespace brataVik.Models
{
    /// <summary>
    /// ChatMessageGroup
    /// </summary>
    public class ChatMessageGroup : List<ChatMessage>
    {
        /// <summary>
        /// Gets the group date.
        /// </summary>
        public DateTime GroupDate { get; }

        /// <summary>
        /// Gets the group name.
        /// </summary>
        public string GroupName => this.GroupDate.ToString(ChatConstants.GroupDateFormat);

        /// <summary>
        /// Function used to generate an individual room group.
        /// </summary>
        /// <param name="groupDate">The group date.</param>
        /// <param name="messages">The messages list.</param>
        public ChatMessageGroup(DateTime groupDate, List<ChatMessage> messages)
            : base(messages)
        {
            // set group date
            this.GroupDate = groupDate;

            // first in group
            messages[0].IsFirstWithinGroup = true;
        }
    }
}
