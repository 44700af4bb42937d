/*
 * Passes on null, fails on any non-string value, and otherwise passes only when the string
 * satisfies the IsValidEmailAddress extension.
 */
using brataVik.Helpers;

namespace brataVik.Validation
{
    public class IsValidEmailRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }
        public bool Check(T value)
        {
            if (value is null)
                return true;

            string computedValue = value as string;

            return computedValue != null && computedValue.IsValidEmailAddress();
        }
    }
}
