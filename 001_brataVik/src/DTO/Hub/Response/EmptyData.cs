/*
 * Response with no payload beyond the shared update and access flags.
 */
namespace brataVik.DTO.Hub.Response
{
    public class EmptyData : BaseResponseData
    {
    }
}
