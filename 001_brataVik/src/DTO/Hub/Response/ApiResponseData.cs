/*
 * Generic envelope that pairs a payload with a success flag and error list; the errors start as an
 * empty list.
 */
using System.Collections.Generic;

namespace brataVik.DTO.Hub.Response
{
    public class ApiResponseData<T> : IErrorResponse
    {
        public T Data { get; set; }

        public bool Success { get; set; }

        public ICollection<string> Errors { get; set; } = new List<string>();
    }
}
