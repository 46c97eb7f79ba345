/*
 * Formats a boxed int count of seconds as hours, minutes and seconds, leaving out the hours part
 * when it is zero; other value types give "N/A".
 */
using System.Globalization;
namespace LantaVia.Converters;

internal class DurationConverter : IValueConverter
{
    public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
    {
        if (value is int durationInSeconds && value != null)
        {
            int hours = durationInSeconds / 3600;
            int minutes = (durationInSeconds - (hours * 3600)) / 60;
            // For example 3725 gives 1 hour, (3725 - 3600) / 60 = 2 minutes and 3725 % 60 = 5
            // seconds, so "1h : 2m : 5s".
            int seconds = durationInSeconds % 60;

            if (hours == 0)
            {
                return $"{minutes}m : {seconds}s";
            }
            else
            {
                return $"{hours}h : {minutes}m : {seconds}s";
            }


        }
        else return "N/A";
    }

    public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
