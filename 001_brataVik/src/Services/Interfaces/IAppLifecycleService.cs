namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// Reacts to the app going to the background and coming back.
    /// </summary>
    public interface IAppLifecycleService
    {
        void OnEnterBackground();

        void OnEnterForeground();
    }
}
