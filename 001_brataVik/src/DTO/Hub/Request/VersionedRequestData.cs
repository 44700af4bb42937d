/*
 * Base of every request class here, carrying the client version and build number.
 */
namespace brataVik.DTO.Hub.Request
{
    public class VersionedRequestData
    {
        public string Version { get; set; }

        public string BuildNumber { get; set; }
    }
}
