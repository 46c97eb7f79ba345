using LantaVia.ApiService;
using LantaVia.ApiService.NetworkModels;

namespace LantaVia.Views.CorePages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class RegisteredDevices : ContentPage
{
    private readonly GarvaRioApiService _garvaRioApiService;

    public RegisteredDevices(GarvaRioApiService garvaRioApiService)
    {
        InitializeComponent();
        _garvaRioApiService = garvaRioApiService;
        LoadDeviceRequestHistory();
    }

    /// <summary>
    /// Runs from the constructor without being awaited, so the list is filled only after the API
    /// call returns.
    /// </summary>
    private async void LoadDeviceRequestHistory()
    {
        var devices = await _garvaRioApiService.GetDevicesAsync();

        foreach (var device in devices)
        {
            device.Device_request_type = GetDeviceRequestTypeString(device.Device_requests);

            // Ids of 10 or more characters keep only what follows the first ten; shorter ids stay
            // whole; null stays null.
            if (device.Device_id != null && device.Device_id.Length < 10)
                device.Device_id = device.Device_id;
            else
                device.Device_id = device.Device_id?.Substring(10);

            // Names are cut to at most 4 characters and IPs to at most 10.
            if (device.Device_name != null && device.Device_name.Length < 4)
                device.Device_name = device.Device_name;
            else
                device.Device_name = device.Device_name?.Substring(0, 4);
            
            if (device.Access_ip != null && device.Access_ip.Length < 10)
                device.Access_ip = device.Access_ip;
            else
                device.Access_ip = device.Access_ip?.Substring(0, 10);

            // Keeps only the date part, so "yyyy-MM-ddThh:mm" becomes "yyyy-MM-dd".
            device.Created_on = device.Created_on?.Split('T')[0];
        }       
        // Runs after shortening, so stored ids are matched against the shortened Device_id values.
        RemoveHistoricalDevices(devices);
        
        DeviceCollectionView.ItemsSource = devices;
    }
    
    private void RemoveHistoricalDevices(List<DeviceRequestHistory> devices)
    {
        if (Preferences.ContainsKey("HistoricalDevices"))
        {
            var historicalDeviceIds = Preferences.Get("HistoricalDevices", string.Empty).Split(',');
            
            foreach (var deviceId in historicalDeviceIds)
            {
                // Find gives null when nothing matches, and removing null leaves the list
                // unchanged.
                var deviceToRemove = devices.Find(d => d.Device_id == deviceId);
                devices.Remove(deviceToRemove);
            }
        }
    }
    
    string GetDeviceRequestTypeString(int val)
    {
        switch (val)
        {
            case 0: return "Unknown";
            case 1: return "Installation";
            case 2: return "Uninstallation";
            case 3: return "Deactivation";
            // Request codes outside 0 to 3 show as blank.
            default: return string.Empty;
        }
    }
}
