/*
 * Login-flow payload that adds the invite id and verification code for registration.
 */
using System;

namespace brataVik.DTO.Navigation
{
    public class RegistrationPageNavigationData : BaseLoginPageNavigationData
    {
        public Guid InviteId { get; set; }

        public string VerificationCode { get; set; }
    }
}
