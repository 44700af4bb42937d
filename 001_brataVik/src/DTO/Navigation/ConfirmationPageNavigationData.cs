/*
 * Login-flow payload that also says which confirmation page type to show.
 */
using brataVik.Enum;

namespace brataVik.DTO.Navigation
{
    public class ConfirmationPageNavigationData : BaseLoginPageNavigationData
    {
        public ConfirmationPageType PageType { get; set; }
    }
}
