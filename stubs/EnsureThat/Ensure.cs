// Stands in for EnsureThat.Ensure (Ensure.That package): the entry of the fluent guards, Ensure.That(value, name).
namespace EnsureThat
{
    public static class Ensure
    {
        public static Param<T> That<T>(T value, string name = null) => new Param<T>(name, value);
    }
}
