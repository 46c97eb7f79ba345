/*
 * Shell page bound to an injected registration view model that turns off the flyout menu whenever
 * navigation reaches it.
 */
using LantaVia.ViewModels;

namespace LantaVia.Views.CorePages;

public partial class DeviceMismatch : ContentPage
{
	public DeviceMismatch(DeviceRegistrationViewModel viewModel)
	{
		InitializeComponent();
		BindingContext = viewModel;
	}

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        // The flyout stays disabled after leaving this page.
        Shell.Current.FlyoutBehavior = FlyoutBehavior.Disabled;
        base.OnNavigatedTo(args);
    }
}
