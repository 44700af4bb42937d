// Stands in for namespace DryIoc: the app imports it but names no DryIoc type; the container
// behaviour lives in Prism.DryIoc.PrismContainerExtension.
namespace DryIoc
{
    /// <summary>
    /// Placeholder so that the namespace exists.
    /// </summary>
    public enum IfUnresolved
    {
        Throw,
        ReturnDefault
    }
}
