/*
 * Response carrying a list of messages; the list defaults to empty.
 */
using System.Collections.Generic;

namespace brataVik.DTO.Hub.Response
{
    public class MessagesResponseData : BaseResponseData
    {
        public IEnumerable<MessageResponseData> Messages { get; set; } = new List<MessageResponseData>();
    }
}
