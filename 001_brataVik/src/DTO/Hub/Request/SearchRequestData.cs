/*
 * Carries a free-text search query along with the inherited target identifiers.
 */
namespace brataVik.DTO.Hub.Request
{
    public class SearchRequestData : TargetedRequestData
    {
        public string SearchQuery { get; set; }
    }
}
