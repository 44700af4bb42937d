using System;

namespace brataVik.DTO.Hub.Response
{
    /// <summary>
    /// A registered user as the hub describes one.
    /// </summary>
    public class UserData
    {
        public Guid UserId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string EmailAddress { get; set; }
    }
}
