/*
 * Nullable flags shared by responses, for a forced update and for denied access.
 */
namespace brataVik.DTO.Hub.Response
{
    public class BaseResponseData
    {
        public bool? ForceUpdate { get; set; }

        public bool? AccessDenied { get; set; }
    }
}
