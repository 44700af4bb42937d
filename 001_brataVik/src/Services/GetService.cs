/*
 * Resolves a T from the current Prism container and casts it.
 */
using Prism.DryIoc;

namespace brataVik.Services
{
    public static class GetService
    {
        public static T Resolve<T>()
        {
            return (T)PrismContainerExtension.Current.Resolve(typeof(T));
        }
    }
}
