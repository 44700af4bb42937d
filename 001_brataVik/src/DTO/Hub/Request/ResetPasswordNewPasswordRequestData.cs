/*
 * Final password reset step: email, the received verification code, and the new password entered
 * twice.
 */
namespace brataVik.DTO.Hub.Request
{
    public class ResetPasswordNewPasswordRequestData : VersionedRequestData
    {
        public string EmailAddress { get; set; }

        public string VerificationCode { get; set; }

        public string Password { get; set; }

        public string VerifyPassword { get; set; }
    }
}
