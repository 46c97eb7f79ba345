/*
 * Puts one bound value into the format string given as the converter parameter. With no usable
 * format, or when string.Format throws, the value's own text is returned, and null becomes an
 * empty string.
 */
using System.Globalization;

namespace LantaVia.Converters;

public class StringInterpolationConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (parameter == null)
            return value?.ToString() ?? string.Empty;

        var format = parameter.ToString();
        if (string.IsNullOrEmpty(format))
            return value?.ToString() ?? string.Empty;

        try
        {
            // For example a parameter of "Score: {0}" and a value of 7 gives "Score: 7".
            return value == null
                ? string.Format(culture, format, "")
                : string.Format(culture, format, value);
        }
        catch (FormatException)
        {
            // Fallback: return original value as string without formatting
            return value?.ToString() ?? string.Empty;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException("ConvertBack is not supported for StringInterpolationConverter");
    }
}
