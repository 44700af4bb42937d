using System;
using System.Globalization;
using Xamarin.Forms;

namespace brataVik.Converters
{
    /// <summary>
    /// Turns a bool into its opposite, both ways; a value that is not a bool counts as false.
    /// </summary>
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool boolean && boolean);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool boolean && boolean);
        }
    }
}
