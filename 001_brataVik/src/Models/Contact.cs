using brataVik.Attributes;
using brataVik.Helpers;
using SQLite;

namespace brataVik.Models
{
    /// <summary>
    /// Contact
    /// </summary>
    [Table("contacts")]
    public class Contact : BaseModel
    {
        /// <summary>
        /// Gets or sets the user's email (username).
        /// </summary>
        [MaxLengthMedium, Indexed]
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the first name.
        /// </summary>
        [MaxLengthSmall, Indexed]
        public string FirstName { get; set; }

        /// <summary>
        /// Gets or sets the last name.
        /// </summary>
        [MaxLengthSmall, Indexed]
        public string LastName { get; set; }

        /// <summary>
        /// Gets or sets the title. 
        /// </summary>
        [MaxLengthSmall]
        public string Title { get; set; }

        /// <summary>
        /// Gets the full name including title.
        /// </summary>
        [Ignore]
        public string Name => ContactHelpers.GetContactFullNameWithTitle(this);

        /// <summary>
        /// Gets the first name + last name.
        /// </summary>
        [Ignore]
        public string FirstLast => ContactHelpers.GetContactFullName(this);
        
        /// <summary>
        /// Gets the display name.
        /// </summary>
        [Ignore]
        public string DisplayName => this.Name + System.Environment.NewLine + this.UserName;

        /// <summary>
        /// Gets or sets a value indicating whether the contact is room creator.
        /// </summary>
        [Ignore]
        public bool IsRoomCreator { get; set; }
    }
}
