using SQLite;
using System;

namespace brataVik.Models
{
    /// <summary>
    /// Base Model
    /// </summary>
    public class BaseModel
    {
        /// <summary>
        /// Gets or sets the unique identifier.
        /// </summary>
        /// <value>The unique identifier.</value>
        [PrimaryKey]
        public Guid Id { get; set; } = Guid.NewGuid();
    }
}
