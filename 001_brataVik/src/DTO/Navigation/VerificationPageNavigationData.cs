/*
 * Login-flow payload that adds the user verification mode that applies.
 */
using brataVik.Enum;

namespace brataVik.DTO.Navigation
{
    public class VerificationPageNavigationData : BaseLoginPageNavigationData
    {
        public UserVerificationMode Mode { get; set; }
    }
}
