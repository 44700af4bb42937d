/*
 * Passes when the value and the other field's current value are equal as strings; a value that is
 * not a string counts as null, so two non-strings match.
 */
namespace brataVik.Validation
{
    public class IsMatchingRule<T> : IValidationRule<T>
    {
        private readonly ValidatableObject<T> _match;
        public string ValidationMessage { get; set; }
        public IsMatchingRule(ValidatableObject<T> match)
        {
            _match = match;
        }
        public bool Check(T value)
        {
            string computedValue = value as string;
            string computedMatch = _match.Value as string;
            return computedValue == computedMatch;
        }
    }
}
