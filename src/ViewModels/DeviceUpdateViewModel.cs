/*
 * Observable view model that holds no state; its constructor does nothing.
 */
namespace LantaVia.ViewModels;

public partial class DeviceUpdateViewModel : ObservableObject
{
    public DeviceUpdateViewModel()
    {

    }
}
