/*
 * Passes on null and fails on non-strings; a string passes when its length is at most the limit,
 * so with 30, a 30-character string passes and 31 fails.
 */
namespace brataVik.Validation
{
    public class MaxCharacterLengthRule<T> : IValidationRule<T>
    {
        private readonly int _maxLength;
        public MaxCharacterLengthRule(int maxLength)
        {
            _maxLength = maxLength;
        }
        public string ValidationMessage { get; set; }
        public bool Check(T value)
        {
            if (value is null)
                return true;
            string computedValue = value as string;
            return computedValue != null && !(computedValue.Length > _maxLength);
        }
    }
}
