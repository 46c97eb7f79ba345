/*
 * Pairs a key string with a value string, both observable and null until set.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LantaVia.ApiService.NetworkModels;

public partial class DeviceRemoveReason : ObservableObject
{
    [ObservableProperty] public string key;

    [ObservableProperty] public string value;
}
