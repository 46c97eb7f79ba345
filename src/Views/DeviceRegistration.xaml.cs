/*
 * Drives a device-registration page: after it appears it fetches user info through the shared view
 * model, and the register handler shows a loading popup and button animation, then navigates to
 * the course route only when registration returns true.
 */
using LantaVia.ViewModels;
using LantaVia.Extenstions;
using LantaVia.Popups;
using CommunityToolkit.Maui.Views;
using LantaVia.Constants;

namespace LantaVia.Views;

public partial class DeviceRegistration : ContentPage
{
    /// <summary>
    /// One popup instance is shown and closed on each register click.
    /// </summary>
    LoadingPopup Popup = new LoadingPopup();
    private readonly DeviceRegistrationViewModel ViewModelLocal;

    public DeviceRegistration(DeviceRegistrationViewModel viewModel)
    {
        InitializeComponent();
        this.BindingContext = viewModel;
        ViewModelLocal = viewModel;
    }

    public async void GetUserInfo()
    {
        await ViewModelLocal.FetchUserInfo();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Waits half a second after appearing before requesting user info.
        await Task.Delay(500);
        GetUserInfo();
    }

    public async void OnRegisterClick(object sender, EventArgs args)
    {
        this.ShowPopup(Popup);
        await yesButtonContainer.AddAnimation(Microsoft.Maui.Graphics.Color.FromArgb("#EE821F"), Microsoft.Maui.Graphics.Color.FromArgb("#F58F30"));
        var registrationSuccessful = await ViewModelLocal.RegisterDevice();
        // The popup is closed before the result is checked, so a failed registration also
        // dismisses it.
        Popup.Close();

        if (registrationSuccessful)
        {
            await Shell.Current.GoToAsync(AppConstants.COURSE_ROUTE);
        }
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        // Hides the shell flyout while this page is shown.
        Shell.Current.FlyoutBehavior = FlyoutBehavior.Disabled;
        base.OnNavigatedTo(args);
    }

    private void focusGrabbberEntry_Loaded(object sender, EventArgs e)
    {
        DeviceName.Focus();
    }
}
