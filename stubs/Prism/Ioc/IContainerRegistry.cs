// Stands in for Prism.Ioc.IContainerRegistry (Prism.Core).
using System;

namespace Prism.Ioc
{
    /// <summary>
    /// Registration side of the container. Open generic types are accepted by the Type overloads.
    /// </summary>
    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);

        IContainerRegistry RegisterSingleton(Type from, Type to);

        IContainerRegistry Register(Type from, Type to);
    }
}
