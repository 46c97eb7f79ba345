/*
 * Turns a byte count into readable text for display: a boxed double picks the largest of GB, MB or
 * KB (1024-based) that it reaches and shows two decimals, smaller counts show as plain bytes, and
 * anything else, ints included, gives "N/A".
 */
using System.Globalization;
namespace LantaVia.Converters;

internal class BytesToMbConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is double b && value != null)
        {
            // Convert bytes to GB
            if (b >= 1073741824) // 1024^3 bytes = 1GB
            {
                double gb = b / 1073741824.0;
                return $"{gb:F2} GB";
            }
            // Convert bytes to MB
            else if (b >= 1048576) // 1024^2 bytes = 1MB
            {
                double mb = b / 1048576.0;
                return $"{mb:F2} MB";
            }
            // Convert bytes to KB
            else if (b >= 1024)
            {
                double kb = b / 1024.0;
                // For example 1536 bytes gives 1536 / 1024 = 1.5, shown as "1.50 KB".
                return $"{kb:f2} KB";
            }
            else
            {
                return $"{b} Bytes";
            }
        }
        else return "N/A";
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
