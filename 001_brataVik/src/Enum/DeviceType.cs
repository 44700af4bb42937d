namespace brataVik.Enum
{
    /// <summary>
    /// The device platform, sent to the hub by number when registering for push notifications.
    /// </summary>
    public enum DeviceType
    {
        Android = 1
    }
}
