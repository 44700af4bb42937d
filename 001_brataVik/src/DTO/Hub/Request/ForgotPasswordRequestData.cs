/*
 * Starts a password reset for the account with the given email.
 */
namespace brataVik.DTO.Hub.Request
{
    public class ForgotPasswordRequestData : VersionedRequestData
    {
        public string EmailAddress { get; set; }
    }
}
