namespace brataVik.Enum
{
    /// <summary>
    /// Which flow the confirmation page closes.
    /// </summary>
    public enum ConfirmationPageType
    {
        ForgotPassword,
        Registration,
        ResetPassword
    }
}
