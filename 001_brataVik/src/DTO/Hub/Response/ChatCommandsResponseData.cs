/*
 * Response listing available chat commands; the list defaults to empty rather than null.
 */
using System.Collections.Generic;

namespace brataVik.DTO.Hub.Response
{
    public class ChatCommandsResponseData : BaseResponseData
    {
        public IEnumerable<ChatCommandResponseData> Commands { get; set; } = new List<ChatCommandResponseData>();
    }
}
