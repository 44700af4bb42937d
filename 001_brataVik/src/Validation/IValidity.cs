namespace brataVik.Validation
{
    /// <summary>
    /// Something that is valid or not.
    /// </summary>
    public interface IValidity
    {
        bool IsValid { get; set; }
    }
}
