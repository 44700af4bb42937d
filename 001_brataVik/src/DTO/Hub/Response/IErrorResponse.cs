using System.Collections.Generic;

namespace brataVik.DTO.Hub.Response
{
    /// <summary>
    /// Outcome of a hub call: success flag and the error messages.
    /// </summary>
    public interface IErrorResponse
    {
        bool Success { get; }

        ICollection<string> Errors { get; }
    }
}
