/*
 * Passes on null and fails on non-strings; a string passes when its length is at least the limit,
 * so with 3, "abc" passes and "ab" fails.
 */
namespace brataVik.Validation
{
    public class MinCharacterLengthRule<T> : IValidationRule<T>
    {
        private readonly int _minLength;
        public MinCharacterLengthRule(int minLength)
        {
            _minLength = minLength;
        }
        public string ValidationMessage { get; set; }
        public bool Check(T value)
        {
            if (value is null)
                return true;
            string computedValue = value as string;
            return computedValue != null && !(computedValue.Length < _minLength);
        }
    }
}
