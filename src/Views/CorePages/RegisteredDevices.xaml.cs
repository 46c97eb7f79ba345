/*
 * Backs a page that lists a view model's registered devices and device request history. The
 * constructor sets the view model as the binding context and builds the HistoryList item template,
 * and each appearance refetches the devices. Static getter and setter pairs reach values through
 * the view model and its DeviceChangeDetails, and the source helpers return the objects along
 * those paths. Each getter returns the value together with a flag that is false when a link in the
 * path is null.
 */
using LantaVia.ViewModels;
using LantaVia.ApiService.NetworkModels;
namespace LantaVia.Views.CorePages;

public partial class RegisteredDevices : ContentPage
{
    private readonly DeviceRegistrationViewModel viewModel;

    public RegisteredDevices(DeviceRegistrationViewModel viewModel)
    {
        // HistoryList is a named element created here, so it must not be touched before this call.
        InitializeComponent();
        this.viewModel = viewModel;
        BindingContext = viewModel;
        HistoryList.ItemTemplate = new DataTemplate(new ep { parentValues = [this, Resources] }.LoadDataTemplate);
    }

    /// <summary>
    /// Because the fetch runs on every appearance, returning to this page reloads the list. The
    /// override returns to its caller before the fetch finishes.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await viewModel.GetRegisteredDevices();
    }

    /// <summary>
    /// If viewModel or its DeviceChangeDetails is null, this returns (null, false) instead of
    /// throwing. When the details exist, it returns (details.Devices, true).
    /// </summary>
    private static (DevicesListItem[], bool) GetDevices(DeviceRegistrationViewModel viewModel)
    {
        if (viewModel != null)
        {
            DeviceChanges details = viewModel.DeviceChangeDetails;
            if (details != null) return (details.Devices, true);
        }
        return (default, false);
    }
    /// <summary>
    /// When viewModel or its details are null, the assignment is skipped with no error.
    /// </summary>
    private static void SetDevices(DeviceRegistrationViewModel viewModel, DevicesListItem[] devices)
    {
        if (viewModel != null)
        {
            DeviceChanges details = viewModel.DeviceChangeDetails;
            if (details != null)
            {
                details.Devices = devices;
                return;
            }
        }
    }
    /// <summary>
    /// The view model is the start of the Devices path, and DeviceChangeDetails is the next step.
    /// </summary>
    private static object DevicesViewModelSource(DeviceRegistrationViewModel viewModel) => viewModel;
    private static object DevicesDetailsSource(DeviceRegistrationViewModel viewModel) => viewModel.DeviceChangeDetails;
    /// <summary>
    /// DeviceChangeLimitWarning sits directly on the view model, so only one null check is needed.
    /// </summary>
    private static (string, bool) GetDeviceChangeLimitWarning(DeviceRegistrationViewModel viewModel)
    {
        DeviceRegistrationViewModel source = viewModel;
        if (source != null) return (source.DeviceChangeLimitWarning, true);
        return (default, false);
    }
    private static void SetDeviceChangeLimitWarning(DeviceRegistrationViewModel viewModel, string warning)
    {
        DeviceRegistrationViewModel? source = viewModel;
        if (source != null)
        {
            source.DeviceChangeLimitWarning = warning;
            return;
        }
    }
    private static object WarningViewModelSource(DeviceRegistrationViewModel viewModel) => viewModel;
    /// <summary>
    /// This follows the same two-level null checks as GetDevices, but reads Device_request_history.
    /// </summary>
    private static (DeviceRequestHistory[], bool) GetDeviceRequestHistory(DeviceRegistrationViewModel viewModel)
    {
        if (viewModel != null)
        {
            DeviceChanges details = viewModel.DeviceChangeDetails;
            if (details != null) return (details.Device_request_history, true);
        }
        return (default, false);
    }
    private static void SetDeviceRequestHistory(DeviceRegistrationViewModel viewModel, DeviceRequestHistory[] history)
    {
        if (viewModel != null)
        {
            DeviceChanges details = viewModel.DeviceChangeDetails;
            if (details != null)
            {
                details.Device_request_history = history;
                return;
            }
        }
    }
    private static object HistoryViewModelSource(DeviceRegistrationViewModel viewModel) => viewModel;
    private static object HistoryDetailsSource(DeviceRegistrationViewModel viewModel) => viewModel.DeviceChangeDetails;
}
