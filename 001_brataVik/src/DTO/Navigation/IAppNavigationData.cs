namespace brataVik.DTO.Navigation
{
    /// <summary>
    /// Marks a type as data handed to a page when navigating to it.
    /// </summary>
    public interface IAppNavigationData
    {
    }
}
