// Stands in for Prism.Ioc.IContainerExtension (Prism.Core).
namespace Prism.Ioc
{
    /// <summary>
    /// The container as Prism sees it: registration and resolution together.
    /// </summary>
    public interface IContainerExtension : IContainerRegistry, IContainerProvider
    {
    }
}
