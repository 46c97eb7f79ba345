/*
 * Passes the bound value through unchanged: strings and every other value, null included, come
 * back as they are, and converting back throws.
 */
namespace LantaVia.Converters;
using System;
using System.Globalization;
using Microsoft.Maui.Controls;
class TextValueConverters : IValueConverter
{
    public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
    {
        if (value is string stringValue && value != null)
        {
            return stringValue;
        }

        return value;
    }

    public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
