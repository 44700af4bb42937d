/*
 * Fails on null and on strings that are empty or only whitespace, while any other non-null value,
 * string or not, passes.
 */
namespace brataVik.Validation
{
    public class IsNotNullOrEmptyRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            return value switch
            {
                string stringValue => !string.IsNullOrWhiteSpace(stringValue),
                null => false,
                _ => true
            };
        }
    }
}
