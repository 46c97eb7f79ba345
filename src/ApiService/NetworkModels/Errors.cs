/*
 * Holds one observable list of strings, null until assigned.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LantaVia.ApiService.NetworkModels;

public partial class Errors : ObservableObject
{
    [ObservableProperty] public List<string> __all__;
}
