// Stands in for Prism.IPlatformInitializer (Prism.Forms).
using Prism.Ioc;

namespace Prism
{
    /// <summary>
    /// Lets the platform head add its own registrations before the application's.
    /// </summary>
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }
}
