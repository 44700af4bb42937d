// Stands in for Prism.Ioc.IContainerRegistryExtensions (Prism.Core and Prism.Forms' RegisterForNavigation).
using Prism.Navigation;

namespace Prism.Ioc
{
    public static class IContainerRegistryExtensions
    {
        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry containerRegistry) where TTo : TFrom =>
            containerRegistry.Register(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry Register<T>(this IContainerRegistry containerRegistry) =>
            containerRegistry.Register(typeof(T), typeof(T));

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry containerRegistry) where TTo : TFrom =>
            containerRegistry.RegisterSingleton(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry containerRegistry) =>
            containerRegistry.RegisterSingleton(typeof(T), typeof(T));

        public static IContainerRegistry RegisterInstance<TInterface>(this IContainerRegistry containerRegistry, TInterface instance) =>
            containerRegistry.RegisterInstance(typeof(TInterface), instance);

        /// <summary>
        /// Registers a page under its type name (or the given name) for navigation; its view model
        /// is found by convention.
        /// </summary>
        public static void RegisterForNavigation<TView>(this IContainerRegistry containerRegistry, string name = null) =>
            PageNavigationRegistry.Register(name ?? typeof(TView).Name, typeof(TView), null);

        /// <summary>
        /// Registers a page for navigation with the given view model instead of the convention.
        /// </summary>
        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry containerRegistry, string name = null) =>
            PageNavigationRegistry.Register(name ?? typeof(TView).Name, typeof(TView), typeof(TViewModel));
    }
}
