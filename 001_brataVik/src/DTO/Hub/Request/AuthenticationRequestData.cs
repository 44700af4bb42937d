/*
 * Login credentials, sent with the client version and build number.
 */
namespace brataVik.DTO.Hub.Request
{
    public class AuthenticationRequestData : VersionedRequestData
    {
        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
