using EnsureThat;
using System.Collections.Generic;
using System.Linq;

namespace brataVik.Extensions
{
    /// <summary>
    /// Ienumerable Extensions.
    /// </summary>
    public static class EnumerableExtensions
    {
        private const int Seed = 521;
        private const int Modifier = 37;

        /// <summary>
        /// Get enumerable hash code.
        /// </summary>
        /// <typeparam name="T">The enumerable type.</typeparam>
        /// <param name="enumerable">The enumerable to check.</param>
        /// <returns>Hash code for the enumerable.</returns>
        public static int GetEnumerableHashCode<T>(this IEnumerable<T> enumerable)
        {
            Ensure.That(enumerable, nameof(enumerable)).IsNotNull();

            // Unchecked arithmetic wraps on overflow. Order matters: for [a, b] the result is
            // (521*37 + a)*37 + b. A null item throws.
            return enumerable.Aggregate(Seed, (current, item) => (current * Modifier) + item.GetHashCode());
        }
    }
}
