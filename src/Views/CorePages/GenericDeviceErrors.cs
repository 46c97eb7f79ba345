/*
 * Shows a MAUI page bound to the injected device registration view model, and disables the Shell
 * flyout menu when the page is navigated to.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using LantaVia.ViewModels;

namespace LantaVia.Views.CorePages
{
    public partial class GenericDeviceErrors : ContentPage
    {
        public GenericDeviceErrors(DeviceRegistrationViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
        }

        protected override void OnNavigatedTo(NavigatedToEventArgs args)
        {
            // This setting applies to the whole Shell, so it stays in effect after the user leaves
            // this page.
            Shell.Current.FlyoutBehavior = FlyoutBehavior.Disabled;
            base.OnNavigatedTo(args);
        }
    }
}
