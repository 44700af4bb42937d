/*
 * Login-flow payload that adds the verification code for a password reset.
 */
namespace brataVik.DTO.Navigation
{
    public class ResetPasswordPageNavigationData : BaseLoginPageNavigationData
    {
        public string VerificationCode { get; set; }
    }
}
