using System;

namespace brataVik.DTO.Hub.Response
{
    /// <summary>
    /// Verification code response carrying the id of the created code.
    /// </summary>
    public class VerificationCodeResponseData : BaseResponseData
    {
        public Guid Id { get; set; }
    }
}
