/*
 * Binding converter that shows the name of a bound Contact and falls back to a fixed string for
 * anything else; converting back is not supported.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

using brataVik.Models;

namespace brataVik.Converters
{
    public class ChatMessageContactConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any value that is not a Contact yields the fixed fallback text.
            return (value is Contact contact) ? contact.Name : "dorvoTo";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
