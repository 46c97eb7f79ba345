/*
 * Shows a count against the Max_open_count of a Data object as "count out of maximum"; a null in
 * either value gives "N/A".
 */
using System.Globalization;
using LantaVia.ApiService.NetworkModels;
namespace LantaVia.Converters;

internal class OpenCountConverter : IMultiValueConverter
{
    public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is { Length: 0 } || value?[0] == null || value[1] == null)
        {
            return "N/A";
        }
        // values[0] must be a boxed double and is cut to an int, so 3.7 shows as 3.
        var count = (int)(double)value[0];
        var items = (Data)value[1];

        return $"{count} out of {items.Max_open_count}";
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
