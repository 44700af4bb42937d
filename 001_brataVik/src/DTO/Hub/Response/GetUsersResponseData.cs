/*
 * Response carrying user records; the list defaults to empty.
 */
using System.Collections.Generic;

namespace brataVik.DTO.Hub.Response
{
    public class GetUsersResponseData : BaseResponseData
    {
        public IEnumerable<UserData> Users { get; set; } = new List<UserData>();
    }
}
