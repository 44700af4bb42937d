using brataVik.Attributes;
using brataVik.DTO.Hub;
using SQLite;
using System;

namespace brataVik.Models
{
    /// <summary>
    /// TargetHostEnvironment
    /// </summary>
    [Table("targetHostEnvironments")]
    public class TargetHostEnvironment : BaseModel
    {
        /// <summary>
        /// Gets or sets the Target Identifier (i.e. ICI10246TC).
        /// </summary>
        [MaxLengthSmall, Indexed]
        public string TargetIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the Host Name.
        /// </summary>
        [MaxLengthSmall]
        public string HostName { get; set; }

        /// <summary>
        /// Gets or sets the user's authenticated client ID.
        /// </summary>
        public Guid ClientId { get; set; }

        /// <summary>
        /// Gets or sets the Host ID (to include in hub messages).
        /// </summary>
        [Indexed]
        public Guid HostId { get; set; }

        /// <summary>
        /// Gets or sets the SiteType (PSC, TC, OPO).
        /// </summary>
        public SiteType SiteType { get; set; }

        /// <summary>
        /// Gets or sets the number of unread messages with this host.
        /// </summary>
        public int UnreadMessageCount { get; set; }

        /// <summary>
        /// Gets the host name and type (hostName (siteType)) to display in the host switcher.
        /// </summary>
        [Ignore]
        public string HostNameType => $"{this.HostName} ({this.SiteType})";

        /// <summary>
        /// Gets or sets the host logo path.
        /// </summary>
        [Ignore]
        public string HostLogoPath { get; set; }

        /// <summary>
        /// Gets a flag indicating whether the host has unread messages.
        /// </summary>
        [Ignore]
        public bool HasUnreadMessages => this.UnreadMessageCount > 0;
    }
}
