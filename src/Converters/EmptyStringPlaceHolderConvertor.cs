/*
 * Shows a non-empty string as it is and puts "N/A" in place of null, an empty string or any value
 * that is not a string.
 */
namespace LantaVia.Converters;

public class EmptyStringPlaceHolderConvertor : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value == null)
            return "N/A";
        if (value is string stringValue)
        {
            if (stringValue.Length > 0)
            {
                return stringValue;
            }
        }
        return "N/A";
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
