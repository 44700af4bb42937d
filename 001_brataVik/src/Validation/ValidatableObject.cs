/*
 * Holds a bindable value with its rules and the outcome of the last check. After rules are added
 * through ValidationRules, Validate runs each one against the current Value, lists each failing
 * rule's message in rule order, and sets IsValid when none failed; every setter raises a property
 * change for bound views.
 */
using brataVik.Controls;
using System.Collections.Generic;
using System.Linq;

namespace brataVik.Validation
{
    public class ValidatableObject<T> : ExtendedBindableObject, IValidity
    {
        private readonly List<IValidationRule<T>> _validationRules;
        private List<string> _errors;
        private T _value;
        private bool _isValid;

        public List<IValidationRule<T>> ValidationRules => _validationRules;

        public List<string> Errors
        {
            get => _errors;
            set
            {
                _errors = value; 
                RaisePropertyChanged(() => Errors);
            }
        }

        public T Value
        {
            get => _value;
            set
            {
                _value = value; 
                RaisePropertyChanged(() => Value);
            }
        }

        public bool IsValid
        {
            get => _isValid;
            set
            {
                _isValid = value;
                RaisePropertyChanged(() => IsValid);
            }
        }

        public ValidatableObject()
        {
            // Starts valid with no errors, so a field shows nothing until Validate is first
            // called.
            _isValid = true;
            _errors = new List<string>();
            _validationRules = new List<IValidationRule<T>>();
        }

        public bool Validate()
        {
            // Empties the old list in place for anything still holding it; the deferred query
            // below then runs once, when ToList builds the new list.
            Errors.Clear();
            var errors = _validationRules.Where(x => !x.Check(Value))
                                         .Select(x => x.ValidationMessage);

            Errors = errors.ToList();
            IsValid = !Errors.Any();
            return IsValid;
        }
    }
}
