// Stands in for Prism.DryIoc.PrismContainerExtension (Prism.DryIoc.Extensions); the container work is
// handed to Microsoft.Extensions.DependencyInjection.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Prism.Ioc;

namespace Prism.DryIoc
{
    /// <summary>
    /// Collects registrations in a service collection and builds the provider once, on the first
    /// resolve. Concrete classes nobody registered are built as DryIoc would: new instance per
    /// resolve, their constructor arguments taken from the container.
    /// </summary>
    public class PrismContainerExtension : IContainerExtension
    {
        private IServiceCollection _services = new ServiceCollection();
        private IServiceProvider _provider;
        private readonly object _gate = new object();

        public static PrismContainerExtension Current { get; private set; }

        public static void Init()
        {
            Current = new PrismContainerExtension();
        }

        /// <summary>
        /// Adds the registrations of a Microsoft.Extensions.DependencyInjection service collection.
        /// </summary>
        public void RegisterServices(Action<IServiceCollection> registerServices)
        {
            var services = new ServiceCollection();
            registerServices(services);
            foreach (var descriptor in services)
            {
                Add(descriptor);
            }
        }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            Add(new ServiceDescriptor(type, instance));
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            Add(new ServiceDescriptor(from, to, ServiceLifetime.Singleton));
            return this;
        }

        public IContainerRegistry Register(Type from, Type to)
        {
            Add(new ServiceDescriptor(from, to, ServiceLifetime.Transient));
            return this;
        }

        public object Resolve(Type type)
        {
            var provider = GetProvider();
            var service = provider.GetService(type);
            if (service != null)
            {
                return service;
            }

            if (IsConstructible(type))
            {
                return ActivatorUtilities.CreateInstance(new FallbackProvider(provider), type);
            }

            throw new InvalidOperationException($"Unable to resolve {type.FullName}: it is not registered.");
        }

        /// <summary>
        /// A new application instance registers everything again; what the previous one built is
        /// left to it.
        /// </summary>
        internal void Reset()
        {
            lock (_gate)
            {
                _services = new ServiceCollection();
                _provider = null;
            }
        }

        private void Add(ServiceDescriptor descriptor)
        {
            lock (_gate)
            {
                if (_provider != null)
                {
                    throw new InvalidOperationException(
                        $"{descriptor.ServiceType.FullName} was registered after the container was built.");
                }

                _services.Add(descriptor);
            }
        }

        private IServiceProvider GetProvider()
        {
            lock (_gate)
            {
                if (_provider == null)
                {
                    AddUnregisteredConcreteDependencies();
                    _provider = _services.BuildServiceProvider();
                }

                return _provider;
            }
        }

        /// <summary>
        /// Registers (transient) every concrete class that a registered implementation takes in its
        /// constructor and that nobody registered, so that the built provider can construct it.
        /// </summary>
        private void AddUnregisteredConcreteDependencies()
        {
            var pending = new Queue<Type>(_services
                .Where(d => d.ImplementationType != null && !IsFrameworkType(d.ImplementationType))
                .Select(d => d.ImplementationType));
            var seen = new HashSet<Type>();
            while (pending.Count > 0)
            {
                var type = pending.Dequeue();
                if (!seen.Add(type))
                {
                    continue;
                }

                foreach (var constructor in type.GetConstructors())
                {
                    foreach (var parameter in constructor.GetParameters())
                    {
                        var parameterType = parameter.ParameterType;
                        if (CanBuild(parameterType)
                            && !IsRegisteredIn(_services, parameterType))
                        {
                            _services.Add(new ServiceDescriptor(parameterType, parameterType, ServiceLifetime.Transient));
                            pending.Enqueue(parameterType);
                        }
                    }
                }
            }
        }

        private static bool IsRegisteredIn(IServiceCollection services, Type type)
        {
            var definition = type.IsGenericType ? type.GetGenericTypeDefinition() : null;
            return services.Any(d => d.ServiceType == type || (definition != null && d.ServiceType == definition));
        }

        private static bool IsConstructible(Type type)
        {
            return type.IsClass
                && !type.IsAbstract
                && type != typeof(string)
                && !typeof(Delegate).IsAssignableFrom(type)
                && !type.IsArray
                && !type.ContainsGenericParameters
                && type.GetConstructors().Length > 0;
        }

        /// <summary>
        /// Concrete classes built without registration when something takes them as an argument.
        /// </summary>
        private static bool CanBuild(Type type) =>
            IsConstructible(type)
            && !IsFrameworkType(type)
            && !typeof(Xamarin.Forms.BindableObject).IsAssignableFrom(type);

        /// <summary>
        /// .NET and Microsoft.Extensions types are registered by their own extensions, which pick
        /// their constructors from what is registered; they are neither built nor looked into.
        /// </summary>
        private static bool IsFrameworkType(Type type) =>
            type.Namespace == null
            || type.Namespace.StartsWith("System")
            || type.Namespace.StartsWith("Microsoft");

        /// <summary>
        /// Hands ActivatorUtilities the built provider, and builds unregistered concrete arguments
        /// the same way as the root (Xamarin.Forms elements and System types excepted).
        /// </summary>
        private sealed class FallbackProvider : IServiceProvider, IServiceProviderIsService
        {
            private readonly IServiceProvider _provider;

            public FallbackProvider(IServiceProvider provider)
            {
                _provider = provider;
            }

            public object GetService(Type serviceType)
            {
                if (serviceType == typeof(IServiceProviderIsService))
                {
                    return this;
                }

                var service = _provider.GetService(serviceType);
                if (service == null && CanBuild(serviceType))
                {
                    service = ActivatorUtilities.CreateInstance(this, serviceType);
                }

                return service;
            }

            public bool IsService(Type serviceType) =>
                (_provider.GetService(typeof(IServiceProviderIsService)) as IServiceProviderIsService)?.IsService(serviceType) == true
                || CanBuild(serviceType);
        }
    }
}
