using System;

namespace brataVik.Models
{
    /// <summary>
    /// ChatCommandSearchResult
    /// </summary>
    public class ChatCommandSearchResult : Searchable
    {
        /// <summary>
        /// Gets or sets the command ID.
        /// </summary>
        public Guid CommandId { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description { get; set; }
    }
}
