/*
 * Holds one device record as five observable strings; ErrorData keeps arrays of it for registered
 * and active devices.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LantaVia.ApiService.NetworkModels;

public partial class RegisteredDevices : ObservableObject
{
    [ObservableProperty] public string id;

    [ObservableProperty] public string device_name;

    [ObservableProperty] public string device_id;

    [ObservableProperty] public string device_type;

    [ObservableProperty] public string device_os_type;
}
