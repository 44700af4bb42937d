using System;
using System.Collections.Generic;

namespace brataVik.DTO.Hub.Response
{
    /// <summary>
    /// The signed-in user, the session token and the hosts the user may reach.
    /// </summary>
    public class AuthenticationResponseData : BaseResponseData
    {
        public Guid UserId { get; set; }

        public string TokenValue { get; set; }

        public string EmailAddress { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public ICollection<TargetHostClientAccess> TargetHostClientAccesses { get; set; }
    }
}
