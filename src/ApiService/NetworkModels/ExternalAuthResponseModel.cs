/*
 * Holds four observable strings, three of them URLs; all stay null until assigned, since none has
 * an initializer.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LantaVia.ApiService.NetworkModels;

public partial class ExternalAuthResponseModel : ObservableObject
{
    [ObservableProperty] public string at;

    [ObservableProperty] public string mains_test_series_list_url;

    [ObservableProperty] public string prelims_test_series_list_url;

    [ObservableProperty] public string login_web_url;
}
