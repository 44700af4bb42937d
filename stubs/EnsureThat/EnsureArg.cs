// Stands in for EnsureThat.EnsureArg (Ensure.That package): the argument guards the app calls, throwing as the library does.
using System;

namespace EnsureThat
{
    /// <summary>
    /// Each guard here takes only the value and the parameter name. The library's guards also take
    /// an optional OptsFn to shape the exception, which these lack.
    /// </summary>
    public static class EnsureArg
    {
        public static T IsNotNull<T>(T value, string paramName = null) where T : class
        {
            if (value == null)
                throw new ArgumentNullException(paramName, "Value can not be null.");

            return value;
        }

        public static T? IsNotNull<T>(T? value, string paramName = null) where T : struct
        {
            if (value == null)
                throw new ArgumentNullException(paramName, "Value can not be null.");

            return value;
        }

        public static string IsNotNullOrEmpty(string value, string paramName = null)
        {
            IsNotNull(value, paramName);

            if (value.Length == 0)
                throw new ArgumentException("Empty String is not allowed. Value must contain at least one character.", paramName);

            return value;
        }

        public static string IsNotNullOrWhiteSpace(string value, string paramName = null)
        {
            IsNotNull(value, paramName);

            if (string.IsNullOrWhiteSpace(value))
                throw new ArgumentException("String is empty or consists only of white-space characters.", paramName);

            return value;
        }

        // Null passes; only an empty or white-space string is rejected.
        public static string IsNotEmptyOrWhiteSpace(string value, string paramName = null)
        {
            if (value != null && string.IsNullOrWhiteSpace(value))
                throw new ArgumentException("String is empty or consists only of white-space characters.", paramName);

            return value;
        }

        public static Guid IsNotEmpty(Guid value, string paramName = null)
        {
            if (value == Guid.Empty)
                throw new ArgumentException("Empty Guid is not allowed.", paramName);

            return value;
        }

        public static T IsNotDefault<T>(T value, string paramName = null) where T : struct
        {
            if (value.Equals(default(T)))
                throw new ArgumentException($"Value can not be default({typeof(T).Name}).", paramName);

            return value;
        }

        /// <summary>
        /// Internal here, so only the fluent Param IsNot reaches it, whereas the library's
        /// EnsureArg.IsNot is public.
        /// </summary>
        internal static T IsNot<T>(T value, T expected, string paramName = null) where T : IComparable<T>
        {
            if (value.CompareTo(expected) == 0)
                throw new ArgumentException($"Value '{value}' is not allowed.", paramName);

            return value;
        }
    }
}
