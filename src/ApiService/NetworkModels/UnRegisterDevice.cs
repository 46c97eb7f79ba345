/*
 * Observable model pairing a device id with a reason, both change-notifying properties.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LantaVia.ApiService.NetworkModels
{
    public partial class UnRegisterDevice: ObservableObject
    {
        [ObservableProperty]private string device_id;
        [ObservableProperty] private string reason;
    }
}
