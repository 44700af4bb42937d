namespace brataVik.DTO
{
    /// <summary>
    /// What a push notification announces.
    /// </summary>
    public enum PushNotificationAction
    {
        NewChatRoom = 1,
        NewMessage = 2
    }
}
