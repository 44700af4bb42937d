namespace brataVik.Enum
{
    /// <summary>
    /// The environment named by the Environment setting; parsed by name, case-sensitively.
    /// </summary>
    public enum EnvironmentType
    {
        Development,
        Qa,
        DEV
    }
}
