// Stands in for Prism.Common.ParametersExtensions (Prism.Core).
using System;
using System.Collections.Generic;

namespace Prism.Common
{
    public static class ParametersExtensions
    {
        /// <summary>
        /// Finds the first entry under the key and converts its value to T; false when the key is
        /// missing or the value does not convert.
        /// </summary>
        public static bool TryGetValue<T>(this IEnumerable<KeyValuePair<string, object>> parameters, string key, out T value)
        {
            foreach (var entry in parameters)
            {
                if (entry.Key != key)
                {
                    continue;
                }

                try
                {
                    var converted = Convert(entry.Value, typeof(T));
                    value = converted == null ? default : (T)converted;
                    return true;
                }
                catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException || e is ArgumentException)
                {
                    break;
                }
            }

            value = default;
            return false;
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }

            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsEnum)
            {
                return value is string text ? Enum.Parse(target, text) : Enum.ToObject(target, value);
            }

            if (target == typeof(Guid) && value is string guid)
            {
                return Guid.Parse(guid);
            }

            return System.Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
