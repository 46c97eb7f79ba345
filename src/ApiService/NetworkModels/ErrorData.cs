/*
 * Gathers account fields, device lists, remove reasons and a change-request count, each exposed
 * through toolkit-generated observable properties.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LantaVia.ApiService.NetworkModels;

public partial class ErrorData : ObservableObject
{
    [ObservableProperty] private string name = string.Empty;

    [ObservableProperty] private string email = string.Empty;

    [ObservableProperty] public RegisteredDevices[] registered_devices;
    [ObservableProperty] public RegisteredDevices[] active_devices = null;

    [ObservableProperty] public DeviceRemoveReason[] device_remove_reason_list;

    [ObservableProperty] public int remaining_device_change_request;

    /// <summary>
    /// Nullable, so an absent value stays distinct from zero minutes.
    /// </summary>
    [ObservableProperty] private int? after_login_block_other_devices_login_for_minutes;
    [ObservableProperty] private string lorverix_windows_build_download_link;

    public ErrorData()
    {
        // Fields are set directly, so no change notifications fire; the arrays start empty rather
        // than null.
        registered_devices = [];
        device_remove_reason_list = [];
        active_devices = [];
        remaining_device_change_request = 0;
    }
}
