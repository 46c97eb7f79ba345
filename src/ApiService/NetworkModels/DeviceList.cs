/*
 * Device-management data models for binding: DeviceChanges groups registered devices, request
 * history, supported device kinds, removal reasons and the change-request quota, while
 * DeviceRequestHistory and DevicesListItem each describe one entry. Each [ObservableProperty]
 * field gets a CommunityToolkit-generated property that raises change notifications. Assigning a
 * field directly skips that notification, so set the generated property instead.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LantaVia.ApiService.NetworkModels;

public partial class DeviceChanges : ObservableObject
{
    [ObservableProperty]
    public DevicesListItem[]? devices;

    [ObservableProperty]
    public DeviceRequestHistory[]? device_request_history;

    [ObservableProperty]
    public string[]? supported_devices;

    [ObservableProperty]
    public DeviceRemoveReason[]? device_remove_reason_list;

    /// <summary>
    /// Both quota counts start at 0 until a value is assigned.
    /// </summary>
    [ObservableProperty]
    private int max_device_change_request;

    [ObservableProperty]
    private int remaining_device_change_request;
}

public partial class DeviceRequestHistory : ObservableObject
{
    [ObservableProperty]
    private string id;

    [ObservableProperty]
    private string _device_request_type;

    [ObservableProperty]
    private string _device_name;

    [ObservableProperty]
    private string _device_id;

    [ObservableProperty]
    private string _device_os_type;

    [ObservableProperty]
    private string _device_type;

    /// <summary>
    /// Reads "N/A" until a real address is assigned.
    /// </summary>
    [ObservableProperty]
    private string access_ip = "N/A";

    [ObservableProperty]
    private string created_on;
}

public partial class DevicesListItem : ObservableObject
{
    [ObservableProperty]
    public string id;

    [ObservableProperty]
    public string user_id;

    [ObservableProperty]
    public string user_agent;

    [ObservableProperty]
    public string device_name;

    [ObservableProperty]
    public string device_id;

    [ObservableProperty]
    public string device_os_type;

    [ObservableProperty]
    public string device_type;

    [ObservableProperty]
    public string comment;

    [ObservableProperty]
    public bool is_active;

    [ObservableProperty]
    public string created_on;

    [ObservableProperty]
    public string updated_on;

    /// <summary>
    /// Defaults to true, so a new item counts as registered unless it is set otherwise.
    /// </summary>
    [ObservableProperty]
    public bool is_registered = true;
}
