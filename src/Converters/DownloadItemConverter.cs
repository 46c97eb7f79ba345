/*
 * Bundles two bound values, a language code and a file, into one tuple so a single binding result
 * carries both; values[0] must be a string and values[1] a DownloadableFile, or the casts throw.
 */
namespace LantaVia.Converters;

using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using LantaVia.ApiService.NetworkModels;
internal class DownloadItemConverter : IMultiValueConverter
{
    public object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
    {
        var languageCode = (string)values[0];
        var file = (DownloadableFile)values[1];

        // Return tuple
        return new Tuple<string, DownloadableFile>(languageCode, file);
    }

    public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
