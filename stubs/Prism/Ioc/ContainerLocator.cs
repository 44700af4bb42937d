// Stands in for Prism.Ioc.ContainerLocator (Prism.Core 8).
namespace Prism.Ioc
{
    /// <summary>
    /// The container the running application created; set by PrismApplication.
    /// </summary>
    public static class ContainerLocator
    {
        public static IContainerExtension Current { get; private set; }

        internal static void SetContainerExtension(IContainerExtension container) =>
            Current = container;
    }
}
