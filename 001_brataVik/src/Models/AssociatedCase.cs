using brataVik.Attributes;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace brataVik.Models
{
    /// <summary>
    /// AssociatedCase
    /// </summary>
    [Table("associatedcases")]
    public class AssociatedCase : BaseModel
    {
        /// <summary>
        /// Gets or sets the Referral ID.
        /// </summary>
        public System.Guid ReferralId { get; set; }

        /// <summary>
        /// Gets or sets the Case ID.
        /// </summary>
        [MaxLengthSmall]
        public string CaseId { get; set; }

        /// <summary>
        /// Gets or sets the Donor ID.
        /// </summary>
        [MaxLengthSmall]
        public string DonorId { get; set; }

        /// <summary>
        /// Gets or sets the Unos ID.
        /// </summary>
        [MaxLengthSmall]
        public string UnosId { get; set; }

        /// <summary>
        /// Gets or sets the Donor First Name.
        /// </summary>
        [MaxLengthSmall]
        public string DonorFirstName { get; set; }

        /// <summary>
        /// Gets or sets the Donor Last Name.
        /// </summary>
        [MaxLengthSmall]
        public string DonorLastName { get; set; }

        /// <summary>
        /// Gets or sets the Referring Organization Name.
        /// </summary>
        [MaxLengthMedium]
        public string ReferringOrganizationName { get; set; }

        /// <summary>
        /// Gets the Donor Full Name.
        /// </summary>
        [Ignore]
        public string DonorFullName => $"{this.DonorFirstName} {this.DonorLastName}";
    }
}
