using brataVik.Attributes;
using SQLite;

namespace brataVik.Models
{
    /// <summary>
    /// ChatCommand
    /// </summary>
    [Table("chatcommands")]
    public class ChatCommand : BaseModel
    {
        /// <summary>
        /// Gets or sets the Command.
        /// </summary>
        [MaxLengthSmall]
        public string Command { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        [MaxLengthSmall]
        public string Description { get; set; }

        /// <summary>
        /// Gets the DisplayName.
        /// </summary>
        [Ignore]
        public string DisplayName => $"{this.Command}: {this.Description}";
    }
}
