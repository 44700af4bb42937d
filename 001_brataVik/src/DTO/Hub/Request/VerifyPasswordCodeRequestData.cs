/*
 * Carries a password verification code and its email address.
 */
namespace brataVik.DTO.Hub.Request
{
    public class VerifyPasswordCodeRequestData : VersionedRequestData
    {
        public string VerificationCode { get; set; }

        public string EmailAddress { get; set; }
    }
}
