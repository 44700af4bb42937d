/*
 * Fails when the list is null or holds no items, and passes on any list with at least one item.
 */
using System.Collections.Generic;

namespace brataVik.Validation
{
    public class NotEmptyListRule<TU, TV> : IValidationRule<TU> where TU : IList<TV>
    {
        public string ValidationMessage { get; set; }
        public bool Check(TU value)
        {
            if (value is null)
            {
                return false;
            }

            return !(value.Count == 0);
        }
    }
}
