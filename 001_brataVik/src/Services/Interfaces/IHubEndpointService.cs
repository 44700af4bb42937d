namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// The hub address for the current settings.
    /// </summary>
    public interface IHubEndpointService
    {
        string GetHubEndpoint();
    }
}
