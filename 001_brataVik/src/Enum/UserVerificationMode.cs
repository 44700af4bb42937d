namespace brataVik.Enum
{
    /// <summary>
    /// Why a verification code is asked for. Values start at 1 because callers reject the default
    /// value.
    /// </summary>
    public enum UserVerificationMode
    {
        Register = 1,
        ResetPassword = 2
    }
}
