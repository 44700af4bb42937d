/*
 * Targeted request that carries a single user name.
 */
namespace brataVik.DTO.Hub.Request
{
    public class UserRequestData : TargetedRequestData
    {
        public string UserName { get; set; }
    }
}
