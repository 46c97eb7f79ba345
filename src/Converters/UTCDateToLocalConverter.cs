/*
 * Parses a date string with the current culture and shows it as day, abbreviated month name and
 * year; a non-string value gives "N/A".
 */
using System.Globalization;

namespace LantaVia.Converters;

internal class UTCDateToLocalConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is string dateString && value != null)
        {
            // DateTime.Parse throws on text it cannot read; a string carrying a zone or offset is
            // returned as local time, otherwise the time is kept as written.
            var dateTime = DateTime.Parse(dateString);

            var date = ToMonthName(dateTime);
            var day = dateTime.Day.ToString(CultureInfo.CurrentCulture);
            var year = dateTime.Year.ToString(CultureInfo.CurrentCulture);

            return $"{day} {date} {year}";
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
