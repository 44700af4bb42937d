using System;
using System.Globalization;
using brataVik.Constants;
using Xamarin.Forms;

namespace brataVik.Converters
{
    /// <summary>
    /// Colours a PIN box from its digit text: a filled digit gives a dark box, a blank one a white
    /// box.
    /// </summary>
    public class PinLabelColourConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value as string == AppConstants.PinAuthentication.CensoredPassword ? Color.DimGray : Color.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
