/*
 * Builds a one-line schedule label from an object with start and expiry times. Both times are
 * moved to local time. The start supplies the day, abbreviated month name and year, and both
 * supply 12-hour times joined by a dash. A value without the date range, or a missing time, gives
 * "N/A".
 */
using System.Globalization;

namespace LantaVia.Converters;

internal class LiveClassDateTimeConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is IHasDateRange dateRange && value != null)
        {
            // If either time is not a DateTime value, such as null, the pattern fails and "N/A" is
            // returned.
            if (dateRange?.Start_date_time is DateTime startDateTime && dateRange.Expiry_date_time is DateTime endDateTime)
            {
                DateTime localStartDateTime = startDateTime.ToLocalTime();
                DateTime localEndDateTime = endDateTime.ToLocalTime();

                var day = localStartDateTime.Day.ToString(CultureInfo.CurrentCulture);
                var date = ToMonthName(localStartDateTime);
                var year = localStartDateTime.Year;
                var localStartTime = localStartDateTime.ToString("h:mm tt", CultureInfo.CurrentCulture);
                var localEndTime = localEndDateTime.ToString("h:mm tt", CultureInfo.CurrentCulture);
                return $"{day} {date} {year} {localStartTime} - {localEndTime}";
            }
            else return "N/A";
        }
        else return "N/A";
    }
    public string ToMonthName(DateTime dateTime)
    {
        return CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(dateTime.Month);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return null;
    }
}
