/*
 * Turns a bound enum Type into a list of EnumItem name/value pairs; converting back is not
 * supported.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Reflection;

using Xamarin.Forms;

using brataVik.DTO;

namespace brataVik.Converters
{
    public class EnumTypeToItemsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;

            var enumType = value as Type;

            // A value that is not a Type, or a Type that is not an enum, gives null instead of
            // throwing.
            if (enumType == null || !enumType.GetTypeInfo().IsEnum) return null;

            // Each member's Name is its DisplayAttribute Name when one is present, else the
            // member's own name; the unboxing cast to int throws for enums whose underlying type
            // is not int.
            return System.Enum.GetValues(enumType).Cast<System.Enum>().Select(x =>
                new EnumItem
                {
                    Name = (enumType.GetField(x.ToString()).GetCustomAttributes(typeof(DisplayAttribute), false).FirstOrDefault() as DisplayAttribute)?.Name ?? x.ToString(),
                    Value = (int)(object)x
                }).ToList();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
