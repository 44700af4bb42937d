/*
 * Asks for a verification code to be resent for an email and invite id.
 */
using System;

namespace brataVik.DTO.Hub.Request
{
    public class ResendVerificationCodeRequestData : VersionedRequestData
    {
        public string EmailAddress { get; set; }

        public Guid InviteId { get; set; }
    }
}
