namespace brataVik.Enum
{
    /// <summary>
    /// Kind of link found in a message text.
    /// </summary>
    public enum LinkType
    {
        Url,
        Phone
    }
}
