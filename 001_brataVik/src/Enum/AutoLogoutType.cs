namespace brataVik.Enum
{
    /// <summary>
    /// Why the app logged the user out on its own.
    /// </summary>
    public enum AutoLogoutType
    {
        InvalidSession,
        InvalidVersion,
        AccessDenied,
        InvalidToken,
        PinInvalidThreshold,
        CancelledPinEntry
    }
}
