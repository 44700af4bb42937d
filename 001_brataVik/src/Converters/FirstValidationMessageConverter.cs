/*
 * Picks the first message from a bound collection of validation error strings, so a view shows one
 * error at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Xamarin.Forms;

namespace brataVik.Converters
{
    public class FirstValidationMessageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, an empty collection or any value that is not an ICollection<string> gives
            // null.
            if (value is ICollection<string> errors && errors.Count > 0)
            {
                return errors.ElementAt(0);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
