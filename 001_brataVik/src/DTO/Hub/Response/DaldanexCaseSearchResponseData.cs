/*
 * Search result with the total match count and the matching cases, which default to null.
 */
using System.Collections.Generic;

namespace brataVik.DTO.Hub.Response
{
    public class DaldanexCaseSearchResponseData : BaseResponseData
    {
        public int TotalMatches { get; set; }

        public IEnumerable<DaldanexCaseData> MatchingCases { get; set; }
    }
}
