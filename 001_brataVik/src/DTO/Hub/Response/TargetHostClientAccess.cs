/*
 * One host the client can reach: target identifier, logo hash, host name, client and host ids,
 * site type and unread count.
 */
using System;

using Newtonsoft.Json;

namespace brataVik.DTO.Hub.Response
{
    public class TargetHostClientAccess
    {
        public string TargetIdentifier { get; set; }

        public string LogoHash { get; set; }

        public string HostName { get; set; }

        public Guid ClientId { get; set; }

        public Guid HostId { get; set; }

        public SiteType SiteType { get; set; }

        public int UnreadMessageCount { get; set; }

        /// <summary>
        /// Derived label that JSON serialization skips, e.g. host "A" with site type B gives "A -
        /// B".
        /// </summary>
        [JsonIgnore]
        public string HostNameType => $"{HostName} - {SiteType}";
    }
}
