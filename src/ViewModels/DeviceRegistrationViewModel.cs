/*
 * View model for the device registration screen: it reacts to a Shell navigation query, registers
 * or unregisters devices and keeps the supported-device list complete. Setting DeviceErrors from
 * the "data" query runs OnDeviceErrorsChanged, which fills RegisteredDevice, ActiveDevices, the
 * removal reasons and the display strings that the commands read. Unregister, deactivate and
 * switch requests share a loading popup or a reason popup, close it once the service answers, then
 * navigate, reload the list or show the server message. The constructor starts loading the
 * database without awaiting it, so db is assigned only once GetDatabaseInstance completes;
 * FetchUserInfo and LogoutTask read it.
 */
using LantaVia.ApiService.NetworkModels;
using LantaVia.ApiService.NetworkServices;
using LantaVia.Config;
using LantaVia.Factory;
using LantaVia.Resources.Strings;
using LantaVia.Storage;
using LantaVia.Utils;
using LantaVia.Popups;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LantaVia.Constants;
using LantaVia.Extenstions;
using LantaVia.Storage.Db;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Microsoft.Maui.Controls;

namespace LantaVia.ViewModels;

[QueryProperty(nameof(DeviceErrors), "data")]
[QueryProperty(nameof(ErrorCode), "code")]
public partial class DeviceRegistrationViewModel : ObservableObject
{

    [ObservableProperty] public Configs appConfig = new Configs();

    private UniqueIdHelper uniqueIdHelper;

    /// <summary>
    /// Filled from the "data" query parameter; each new value runs OnDeviceErrorsChanged.
    /// </summary>
    [ObservableProperty] private ApiService.NetworkModels.ErrorData deviceErrors;

    /// <summary>
    /// Filled from the "code" query parameter.
    /// </summary>
    [ObservableProperty] private string errorCode;

    /// <summary>
    /// First entry of DeviceErrors.Registered_devices; UnReisterThisDevice removes this device.
    /// </summary>
    [ObservableProperty] private RegisteredDevices registeredDevice;


    /// <summary>
    /// Set when the reason popup opens for a list item, cleared by CancelDeviceDeactivation;
    /// DeactivateCurrentDevice sends its Device_id.
    /// </summary>
    [ObservableProperty] private DevicesListItem deviceToDeactivate;


    /// <summary>
    /// Built from DeviceErrors.Active_devices; SwitchDevice sends the id of its first entry.
    /// </summary>
    [ObservableProperty] private ObservableCollection<RegisteredDevices> activeDevices;

    [ObservableProperty] private ObservableCollection<DeviceRemoveReason> deviceUnRegisteredReason;

    [ObservableProperty] private DeviceRemoveReason selectedReasonForRemoval;

    [ObservableProperty] private DeviceChanges deviceChangeDetails;

    [ObservableProperty] private string changeRemainingCountString;

    [ObservableProperty] public string deviceName = "";

    [ObservableProperty] private string blockedDeviceDurationString;

    [ObservableProperty] private string deviceChangeLimitWarning = "";

    private string[] AvailableDevicesLTypes = ["C", "M", "T"];

    /// <summary>
    /// Loading popup shared by UnReisterThisDevice and SwitchDevice.
    /// </summary>
    private LoadingPopup? popup;

    private readonly LoginAndAuthService service;

    private readonly HomePageApiService homeApiService;

    private IDataAccessLayer db;

    private DatabaseFactory factory;

    private readonly ISmallDataStorage storage;


    public DeviceRegistrationViewModel(
        LoginAndAuthService service,
        HomePageApiService homeApiService,
        DatabaseFactory factory,
        ISmallDataStorage storage,
        UniqueIdHelper uniqueIdHelper)
    {
        this.service = service;
        this.homeApiService = homeApiService;
        this.storage = storage;
        this.factory = factory;
        this.uniqueIdHelper = uniqueIdHelper;
        setupDatabase(factory);
    }

    /// <summary>
    /// Runs as async void from the constructor, so callers can't await it and db stays unset until
    /// the factory returns.
    /// </summary>
    public async void setupDatabase(DatabaseFactory factory)
    {
        var dbInstance = await factory.GetDatabaseInstance();
        this.db = dbInstance;
    }

    /// <summary>
    /// Reason popup opened by ShowDeviceDeactivationWarningDialog and closed by the deactivate and
    /// cancel commands.
    /// </summary>
    ChooseDeviceRemovalReasonPopup? deviceRemovalPopup;

    /// <summary>
    /// Appends an unregistered placeholder for each supported device type that has no entry. For
    /// example, Supported_devices C, M, T with Devices holding only M gives the order M, C, T, with
    /// C and T marked Is_registered false. DeviceChangeDetails must be set first.
    /// </summary>
    public void AddMissingObjectsInDeviceList()
    {
        var supportedDevices = DeviceChangeDetails.Supported_devices;
        var allRegisteredDevices = DeviceChangeDetails.Devices.ToList();
        string[] curreintRegisteredDevices = DeviceChangeDetails.Devices.Select(e => e.Device_type).ToArray();
        string[] remainidDevices = supportedDevices.Where(e => (curreintRegisteredDevices.Contains(e) == false)).ToArray();

        foreach (string device in remainidDevices)
        {
            allRegisteredDevices.Add(new DevicesListItem { Device_type = device, Is_registered = false });
        }

        DeviceChangeDetails.Devices = allRegisteredDevices.ToArray();
        // Devices was replaced inside the existing object, so the property setter never ran and
        // the change is raised by hand.
        OnPropertyChanged(nameof(DeviceChangeDetails));

    }

    /// <summary>
    /// Returns false after an alert for a missing, blank or short name, and false without an alert
    /// when the service reports Error.
    /// </summary>
    public async Task<bool> RegisterDevice()
    {
        if (DeviceName == null || DeviceName.Equals(""))
        {
            await Shell.Current.DisplayAlert("Error", "Device Name can't be empty", "OK");

            return false;
        }

        if (DeviceName != null && DeviceName.Trim().Length == 0)
        {
            await Shell.Current.DisplayAlert("Error", "Device Name can't empty", "OK");
            return false;

        }

        // Length is measured on the untrimmed name, so " ab" (length 3) passes even though it has
        // two visible characters.
        if (DeviceName?.Length < 3)
        {
            await Shell.Current.DisplayAlert("Error", "Device Name can't be smaller than 3 characters", "OK");
            return false;
        }

        var deviceid = "";

        // The id source is chosen in order: motherboard serial, then processor id, then the UUID
        // from getUUIDInLast; the storage checks decide which one works.
        if (await storage.doesMoterboardIdWork())
        {
            deviceid = uniqueIdHelper.GetMotherboardSerialNumber();
        }
        else if (await storage.doesProcessorIdWork())
        {
            deviceid = uniqueIdHelper.GetProcessorId();
        }
        else
        {
            deviceid = await uniqueIdHelper.getUUIDInLast(storage);
        }

        var model = new RegisterDeviceModel(DeviceName ?? "Windows Device", deviceid);

        var registrationResponse = await service.RegisterDevice(model);

        // Only Status.Error counts as failure; any other status returns true.
        if (registrationResponse.Status == Status.Error)
        {
            return false;
        }

        return true;

    }

    /// <summary>
    /// Loads the device list; DeviceChangeDetails is replaced only on a successful response with
    /// devices, and any exception is only written to the console.
    /// </summary>
    public async Task GetRegisteredDevices()
    {
        try
        {
            var devices = await homeApiService.GetRegisteredDevices();

            var data = devices.Data;

            // Formatted before the status check, so a missing data object still produces the
            // warning text, with a null count.
            DeviceChangeLimitWarning = string.Format(AppResources.DeviceChangingLimit, data?.Remaining_device_change_request);
            if (data != null && data.Devices != null && data.Devices.Length != -1  && devices.Status == Status.Success)
            {

                DeviceChangeDetails = data;

                AddMissingObjectsInDeviceList();
            }

            // The first reason is preselected so ValudateTheReason passes without a choice; an
            // earlier DeviceChangeDetails is used when this load did not replace it.
            if (DeviceChangeDetails != null && DeviceChangeDetails.Device_remove_reason_list.Length != 0)
            {
                SelectedReasonForRemoval = DeviceChangeDetails.Device_remove_reason_list.First();
            }

            if (devices.Status == Status.Error && !devices.Message.ShouldMaskError())

                await Shell.Current.DisplayAlert("Warning", devices.Message, "Ok");
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }


    }

    /// <summary>
    /// Stores the personal info in the local database only when the call succeeds with data;
    /// failures are written to the console.
    /// </summary>
    public async Task FetchUserInfo()
    {
        try
        {
            var data = await service.GetPersonalInfo();

            var userInfo = data.Data;


            if (userInfo != null && data.Status == Status.Success)
            {

                await db.SavePersonalInfoAsync(userInfo);
            }
        }

        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
    }

    /// <summary>
    /// On a successful logout, child processes are stopped, stored user data and storage are
    /// cleared and the database instance is dropped before going to MainPage; otherwise the server
    /// message is shown.
    /// </summary>
    [RelayCommand]
    public async Task LogoutTask()
    {
        try
        {
            var route = Shell.Current.CurrentState.Location.OriginalString;

            var response = await service.Logout();

            if (response.Status == Status.Success)
            {
                CloseChildProcesses();

                await db.DeleteUserInfoAsync();

                storage.ClearStorage();

                factory.DeleteInstance();

                await Shell.Current.GoToAsync("//MainPage");
            }
            else
            {
                await Shell.Current.DisplayAlert("Warning", response.Message, "OK");
            }
        }
        catch (Exception ex)
        {
            // Only an exception whose message names the "///MainPage" route leads to that
            // navigation; any other exception is swallowed.
            if (ex.Message.Contains("///MainPage"))
            {
                Console.WriteLine(ex.Message);
                await Shell.Current.GoToAsync("///MainPage");
            }
        }

    }



    /// <summary>
    /// True exactly when a removal reason is selected.
    /// </summary>
    public bool ValudateTheReason()
    {

        if (SelectedReasonForRemoval != null)
        {

            return true;
        }

        return false;

    }

    [RelayCommand]
    public async Task UnReisterThisDevice()
    {
        if (!ValudateTheReason())
        {
            await Shell.Current.DisplayAlert("Warning", "Select a reason", "Ok");

            return;
        }

        // A popup left from an earlier call is closed, and a fresh one shows this request.
        popup?.Close();
        popup = new();
        Shell.Current.ShowPopup(popup);

        UnRegisterDevice deviceToUnRegister = new()
        {
            Device_id = RegisteredDevice.Device_id,
            Reason = SelectedReasonForRemoval.Value,

        };


        try
        {
            var respoonse = await service.UnRegisterDevice(deviceToUnRegister);


            // Closed before the result is handled, so an alert never appears under the loading
            // popup.
            popup.Close();

            if (respoonse.Status == ApiService.NetworkModels.Status.Success)
                await Shell.Current.GoToAsync("//DeviceRegistration", false);

            else if (respoonse.Status == ApiService.NetworkModels.Status.Error)
            {
                if (!respoonse.Message.ShouldMaskError())
                    await Shell.Current.DisplayAlert("Warning", respoonse.Message, "Ok");
            }
        }
        catch (Exception e)
        {
            popup.Close();
            // Navigation after a failure happens only when the exception message names the route.
            if (e.Message.Contains("///DeviceRegistration"))
            {
                await Shell.Current.GoToAsync("///DeviceRegistration", false);
            }

        }

    }

    [RelayCommand]
    public async Task Logout()
    {

    }

    [RelayCommand]
    public async Task SwitchDevice()
    {

        // First throws on an empty or null ActiveDevices, and this line runs before the try block
        // and before any popup opens.
        var model = new SwitchDeviceModel { Device_id = ActiveDevices.First().Device_id };


        // A popup left from an earlier call is closed, and a fresh one shows this request.
        popup?.Close();
        popup = new();
        Shell.Current.ShowPopup(popup);

        try
        {
            var respoonse = await service.SwitchDevice(model);

            popup.Close();

            // Success moves on to the course route; an Error status shows its message unless
            // ShouldMaskError returns true.
            if (respoonse.Status == Status.Success)

                await Shell.Current.GoToAsync(AppConstants.COURSE_ROUTE);

            else if (respoonse.Status == Status.Error)
            {
                if (!respoonse.Message.ShouldMaskError())
                    await Shell.Current.DisplayAlert("Warning", respoonse.Message, "Ok");
            }
        }
        catch (Exception e)
        {
            popup.Close();
            await Shell.Current.DisplayAlert("Warning", e.Message, "Ok");
        }

    }

    [RelayCommand]
    public async Task DeactivateCurrentDevice()
    {
        if (!ValudateTheReason())
        {
            await Shell.Current.DisplayAlert("Warning", "Select a reason", "Ok");

            return;
        }

        // The reason popup is closed before the request is sent.
        if (deviceRemovalPopup != null)
        {
            deviceRemovalPopup.Close();
        }




        UnRegisterDevice deviceToUnRegister = new()
        {
            Device_id = DeviceToDeactivate.Device_id,
            Reason = SelectedReasonForRemoval.Value,

        };


        try
        {
            var respoonse = await service.UnRegisterDevice(deviceToUnRegister);

            deviceRemovalPopup?.Close();

            if (respoonse.Status == Status.Success)
                await GetRegisteredDevices();

            else if (respoonse.Status == Status.Error)
            {
                if (!respoonse.Message.ShouldMaskError())
                    await Shell.Current.DisplayAlert("Warning", respoonse.Message, "Ok");
            }
        }
        catch (Exception e)
        {
            await Shell.Current.DisplayAlert("Warning", e.Message, "Ok");

        }
    }

    [RelayCommand]
    public void ShowDeviceDeactivationWarningDialog(DevicesListItem device)
    {
        deviceRemovalPopup = new ChooseDeviceRemovalReasonPopup(this);

        DeviceToDeactivate = device;

        Shell.Current.ShowPopup(deviceRemovalPopup);

    }

    [RelayCommand]
    public void CancelDeviceDeactivation()
    {
        // DeviceToDeactivate is cleared only when a popup was opened.
        if (deviceRemovalPopup != null)
        {
            deviceRemovalPopup.Close();
            DeviceToDeactivate = null;
        }
    }

    /// <summary>
    /// Registered_devices takes precedence: when it has entries, Active_devices is not read. In
    /// that branch the first reason is preselected, so the reason list must not be empty.
    /// </summary>
    partial void OnDeviceErrorsChanged(ErrorData value)
    {
        if (value.Registered_devices != null && value.Registered_devices.Length != 0)
        {
            RegisteredDevice = value.Registered_devices.First();

            DeviceUnRegisteredReason = new (value.Device_remove_reason_list);

            ChangeRemainingCountString = string.Format(AppResources.RemainingDeviceChanges, value.Remaining_device_change_request);
            SelectedReasonForRemoval = value.Device_remove_reason_list.First();
        }
        else if (value.Active_devices != null && value.Active_devices.Length != 0)
        {
            ActiveDevices = new(value.Active_devices);
        }

        // DeviceErrors already holds value here; the block-duration text is set only when the
        // minutes value is present.
        if (DeviceErrors.After_login_block_other_devices_login_for_minutes.HasValue)
        {
            BlockedDeviceDurationString = string.Format(AppResources.Condition2DeviceSwitch, DeviceErrors.After_login_block_other_devices_login_for_minutes);
        }
    }

    /// <summary>
    /// Kills every process named exactly as the viewer or the player, but only the first running
    /// process whose name contains the live-class name. An exception stops the remaining kills and
    /// is written to the console.
    /// </summary>
    public void CloseChildProcesses()
    {
        try
        {
            var viewerProcesses = Process.GetProcessesByName(AppConstants.VIEWER_NAME);

            if (viewerProcesses.Length != 0)
            {
                foreach (var process in viewerProcesses)
                    process.Kill();
            }

            var playerProcesses = Process.GetProcessesByName(AppConstants.PLAYER_NAME);

            if (playerProcesses.Length != 0)
            {
                foreach (var process in playerProcesses)
                    process.Kill();
            }

            var processes = Process.GetProcesses();

            var liveClassProcesses = processes.Where(e => e.ProcessName.Contains(AppConstants.LIVE_CLASS_NAME)).ToArray();

            if (liveClassProcesses.Length != 0)
            {
                var liveClassProcess = liveClassProcesses.First();

                liveClassProcess.Kill();
            }



        }
        catch (Exception ex)
        {
            Console.Write(ex.Message);

        }
    }
}
