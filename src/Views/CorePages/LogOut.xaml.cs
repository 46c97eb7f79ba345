/*
 * Page with a button that returns the user to the absolute MainPage route through Shell, with the
 * injected view model as its binding context.
 */
using LantaVia.ViewModels;
using Microsoft.Extensions.Logging;
namespace LantaVia.Views.CorePages;

public partial class Logout : ContentPage
{
    private DeviceRegistrationViewModel viewModel;

    public Logout(DeviceRegistrationViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;

        this.viewModel = viewModel;
    }

    private async void OnLogoutButtonClicked(object sender, EventArgs e)
    {
        // Navigation is queued on the main thread, and the handler returns without waiting for it
        // to finish.
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            await Shell.Current.GoToAsync("//MainPage", false); // Disable animation for instant navigation
        });

        
    }
}
