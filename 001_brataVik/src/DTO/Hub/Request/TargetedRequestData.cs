/*
 * Versioned request that also names target identifiers; that collection starts empty rather than
 * null.
 */
using System.Collections.Generic;

namespace brataVik.DTO.Hub.Request
{
    public class TargetedRequestData : VersionedRequestData
    {
        public ICollection<string> TargetIdentifiers { get; set; } = new List<string>();
    }
}
