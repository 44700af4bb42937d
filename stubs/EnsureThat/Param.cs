// Stands in for EnsureThat.Param<T> (Ensure.That package): a value and its argument name, checked by the validators.
namespace EnsureThat
{
    public readonly struct Param<T>
    {
        public Param(string name, T value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public T Value { get; }
    }
}
