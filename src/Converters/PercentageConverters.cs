using System.Globalization;

namespace LantaVia.Converters;

/// <summary>A 0–100 completion as text, e.g. 75 gives "75%".</summary>
internal class DoubleToPercentage : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is double percentage ? $"{Math.Round(percentage)}%" : "0%";
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

/// <summary>A 0–100 completion as a progress bar value, e.g. 75 gives 0.75.</summary>
internal class DoubleToProgressPercentage : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is double percentage ? percentage / 100 : 0d;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

/// <summary>A 0–1 download fraction as text, e.g. 0.42 gives "42%".</summary>
internal class DownloadDoublePercentageConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is double fraction ? $"{Math.Floor(fraction * 100)}%" : "0%";
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

/// <summary>The same text for an item's download fraction in the course list.</summary>
internal class DownloadPercentageConverter : DownloadDoublePercentageConverter
{
}
