/*
 * Sends a verification code together with its email address.
 */
namespace brataVik.DTO.Hub.Request
{
    public class VerificationCodeRequestData : VersionedRequestData
    {
        public string Code { get; set; }

        public string EmailAddress { get; set; }
    }
}
