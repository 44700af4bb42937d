namespace Essential.Interfaces
{
    /// <summary>
    /// The app version and build sent with every hub request.
    /// </summary>
    public interface IXamarinEssentials
    {
        string CurrentVersion { get; }

        string CurrentBuild { get; }
    }
}
