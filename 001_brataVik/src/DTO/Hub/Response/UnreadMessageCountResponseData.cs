namespace brataVik.DTO.Hub.Response
{
    /// <summary>
    /// Unread message count for a single request.
    /// </summary>
    public class UnreadMessageCountResponseData : BaseResponseData
    {
        public int UnreadMessageCount { get; set; }
    }
}
