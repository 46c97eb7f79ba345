/*
 * Shows a page bound to the injected DeviceRegistrationViewModel and disables the Shell flyout
 * menu each time navigation arrives on it.
 */
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui.Layouts;
using LantaVia.ViewModels;

namespace LantaVia.Views.CorePages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DeviceSwitchDetected : ContentPage
{
    public DeviceSwitchDetected(DeviceRegistrationViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        // This is set on the shared Shell.Current, so it affects the whole app shell, not only
        // this page.
        Shell.Current.FlyoutBehavior = FlyoutBehavior.Disabled;
        base.OnNavigatedTo(args);
    }
}
