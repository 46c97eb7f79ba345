/*
 * Parses a date string with the current culture and shows it as day, abbreviated month, year and a
 * 12-hour time with an AM/PM marker, or "N/A" for a non-string value.
 */
using System.Globalization;
namespace LantaVia.Converters;

internal class UTCDateToLocalConverterWithTime : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value != null && value is string dateString)
        {
            // DateTime.Parse throws on unreadable text and turns a string with a zone or offset
            // into local time.
            var dateTime = DateTime.Parse(dateString);

            var month = ToMonthName(dateTime);
            var day = dateTime.Day.ToString(CultureInfo.CurrentCulture);
            var year = dateTime.Year.ToString(CultureInfo.CurrentCulture);
            // Hour is taken from the 12-hour clock, padded to two digits, to go with AM/PM.
            var hour = dateTime.ToString("hh", CultureInfo.CurrentCulture);
            var minute = dateTime.Minute.ToString("D2", CultureInfo.CurrentCulture);
            var amPm = dateTime.ToString("tt", CultureInfo.CurrentCulture);

            if (minute.Length == 1)
            {
                minute = "0" + minute;
            }
            // For example a parsed time of 14:05 shows as "02:05 PM" after the day, month and
            // year.
            return $"{day} {month} {year} {hour}:{minute} {amPm}";
        }
        else return "N/A";
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    public string ToMonthName(DateTime dateTime)
    {
        return CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(dateTime.Month);
    }
}
