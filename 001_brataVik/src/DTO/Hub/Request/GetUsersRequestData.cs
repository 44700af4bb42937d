/*
 * Asks for the details of a set of users; the id list starts empty.
 */
using System;
using System.Collections.Generic;

namespace brataVik.DTO.Hub.Request
{
    public class GetUsersRequestData : TargetedRequestData
    {
        public ICollection<Guid> UserIds { get; set; } = new List<Guid>();
    }
}
