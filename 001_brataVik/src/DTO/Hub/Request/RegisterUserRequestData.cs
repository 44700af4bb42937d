using System;

namespace brataVik.DTO.Hub.Request
{
    /// <summary>
    /// Registers an invited user with the verified invitation code.
    /// </summary>
    public class RegisterUserRequestData : VersionedRequestData
    {
        public string EmailAddress { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string InviteCode { get; set; }

        public Guid InviteId { get; set; }

        public string Password { get; set; }

        public string VerifyPassword { get; set; }
    }
}
