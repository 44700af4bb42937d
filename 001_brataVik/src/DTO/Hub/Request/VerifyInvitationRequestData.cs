/*
 * Carries the email address whose invitation is to be verified.
 */
namespace brataVik.DTO.Hub.Request
{
    public class VerifyInvitationRequestData : VersionedRequestData
    {
        public string EmailAddress { get; set; }
    }
}
