/*
 * Shows a CommunityToolkit popup whose XAML bindings read from the caller's registration view
 * model.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using LantaVia.ViewModels;

namespace LantaVia.Popups;

public partial class ChooseDeviceRemovalReasonPopup : Popup
{
    public ChooseDeviceRemovalReasonPopup(DeviceRegistrationViewModel viewModel)
    {
        InitializeComponent();
        // Set after InitializeComponent so the loaded XAML elements bind to it.
        BindingContext = viewModel;
    }
}
