/*
 * Targeted request passing a batch of email addresses for validation.
 */
namespace brataVik.DTO.Hub.Request
{
    public class ValidateEmailRequestData : TargetedRequestData
    {
        public string[] EmailAddresses { get; set; }
    }
}
