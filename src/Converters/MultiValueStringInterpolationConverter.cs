/*
 * Fills a format string, taken from the converter parameter, with several bound values: each value
 * is turned to text, with null becoming an empty string, before string.Format runs with the given
 * culture.
 */
using System.Globalization;

namespace LantaVia.Converters;

public class MultiValueStringInterpolationConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (parameter == null || values == null)
            return string.Empty;

        var format = parameter.ToString();
        if (string.IsNullOrEmpty(format))
            return string.Empty;

        try
        {
            // Convert all values to strings, ensuring no nulls
            var formatArgs = new object[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                formatArgs[i] = values[i]?.ToString() ?? string.Empty;
            }

            // With "{0} of {1}" and values 3 and 10 this gives "3 of 10"; a placeholder such as
            // "{2}" with only two values throws FormatException and falls back to "3 10".
            return string.Format(culture, format, formatArgs);
        }
        catch (FormatException)
        {
            // Fallback: join all values with a space
            return string.Join(" ", values.Select(v => v?.ToString() ?? ""));
        }
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException("ConvertBack is not supported for MultiValueStringInterpolationConverter");
    }
}
