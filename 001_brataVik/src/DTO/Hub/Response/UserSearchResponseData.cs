using System.Collections.Generic;
using Newtonsoft.Json;

namespace brataVik.DTO.Hub.Response
{
    /// <summary>
    /// User search result; MatchingUsers defaults to empty.
    /// </summary>
    public class UserSearchResponseData : BaseResponseData
    {
        public IEnumerable<UserData> MatchingUsers { get; set; } = new List<UserData>();
    }
}
