namespace brataVik.Enum
{
    /// <summary>
    /// State of the user's session; stored as its number in the application properties.
    /// </summary>
    public enum UserSessionStateType
    {
        LoggedOut = 0,
        LoggedIn = 1,
        LoggedOutPinValid = 2
    }
}
