// Stands in for Prism.Ioc.IContainerProvider (Prism.Core).
using System;

namespace Prism.Ioc
{
    /// <summary>
    /// Resolution side of the container.
    /// </summary>
    public interface IContainerProvider
    {
        object Resolve(Type type);
    }
}
