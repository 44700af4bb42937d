// Stands in for the Ensure.That package's fluent validators on Param<T> (EnsureThat namespace); they throw as EnsureArg does.
using System;

namespace EnsureThat
{
    public static class ParamExtensions
    {
        public static Param<T> IsNotNull<T>(this Param<T> param) where T : class
        {
            EnsureArg.IsNotNull(param.Value, param.Name);
            return param;
        }

        public static Param<T> IsNotDefault<T>(this Param<T> param) where T : struct
        {
            EnsureArg.IsNotDefault(param.Value, param.Name);
            return param;
        }

        public static Param<Guid> IsNotEmpty(this Param<Guid> param)
        {
            EnsureArg.IsNotEmpty(param.Value, param.Name);
            return param;
        }

        public static Param<T> IsNot<T>(this Param<T> param, T expected) where T : IComparable<T>
        {
            EnsureArg.IsNot(param.Value, expected, param.Name);
            return param;
        }

        public static Param<string> IsNotNullOrEmpty(this Param<string> param)
        {
            EnsureArg.IsNotNullOrEmpty(param.Value, param.Name);
            return param;
        }

        public static Param<string> IsNotNullOrWhiteSpace(this Param<string> param)
        {
            EnsureArg.IsNotNullOrWhiteSpace(param.Value, param.Name);
            return param;
        }
    }
}
