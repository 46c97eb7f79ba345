/*
 * Login entry page. On appearing, it reads a stored token; if one exists, it routes straight to
 * the course route. Otherwise the Get OTP button validates the phone number through the view model
 * and requests an OTP while a loading popup is shown. It then moves to OtpPage, passing the
 * entered number as a navigation parameter.
 */
using Microsoft.Maui.Storage;
using LantaVia.ViewModels;
using Microsoft.Maui.Controls;
using CommunityToolkit.Maui.Views;
using LantaVia.Popups;
using LantaVia.Extenstions;
using LantaVia.Config;
using LantaVia.Storage;
using LantaVia.Constants;

namespace LantaVia.Views;

public partial class MainPage : ContentPage
{
    /// <summary>
    /// One popup instance is reused for every request and is closed both in OnGetOtpClicked and in
    /// HandleWhenOtpRequestSuccessful.
    /// </summary>
    readonly LoadingPopup Popup = new LoadingPopup();
    private LoginAuthViewModel viewModel;
    private ISmallDataStorage smallStorage;

    public MainPage(LoginAuthViewModel viewModel, ISmallDataStorage storeage)
    {

        InitializeComponent();

        smallStorage = storeage;

        this.viewModel = viewModel;
        BindingContext = viewModel;
    }


    protected override async void OnAppearing()
    {
        base.OnAppearing();

        var token = await smallStorage.GetToken();

        await Task.Delay(1);

        // Only the presence of a token is checked here, not its content.
        if (token != null)
        {
            await Shell.Current.GoToAsync(AppConstants.COURSE_ROUTE);
        }

    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {

        // FlyoutBehavior belongs to the shared Shell, so it is switched off each time this page is
        // navigated to.
        Shell.Current.FlyoutBehavior = FlyoutBehavior.Disabled;
        base.OnNavigatedTo(args);
    }

    private async void HandleWhenOtpRequestSuccessful()
    {
        Popup.Close();
        // Navigation happens only when the response text is exactly "OTP Generated" and the shell
        // is not already on OtpPage, so a repeated success does not push OtpPage twice.
        if (viewModel.LoginOtpResponse != null
            && viewModel.LoginOtpResponse.success.Equals("OTP Generated")
            && Shell.Current.CurrentState.Location.OriginalString.Contains("OtpPage")==false
            )
        {
            // The number is captured before the entry is cleared so it can still be passed under
            // the "PhoneNumber" key.
            var phoneNumberText = phoneNumber.Text;
            phoneNumber.Text = "";
            phoneNumber.Unfocus();
            await Shell.Current.GoToAsync("//OtpPage", false, new Dictionary<string, object>
            {
                { "PhoneNumber", phoneNumberText }
            });
        }
    }

    private async void OnGetOtpClicked(object sender, EventArgs e)
    {

        string validationStatus = viewModel.ValidatePhoneNumber(phoneNumber.Text);

        if (validationStatus.Equals("OK"))
        {
            this.ShowPopup(Popup);
            // A non-null result is an error message, shown as an alert. The flow still reaches
            // HandleWhenOtpRequestSuccessful, which decides from LoginOtpResponse whether to
            // navigate.
            string errorMessage = await viewModel.GetOtpForUser(phoneNumber.Text);
            if (errorMessage != null)
            {
                await Application.Current.MainPage.DisplayAlert("Error", errorMessage, "OK");
            }
            Popup.Close();
            HandleWhenOtpRequestSuccessful();
        }
        else
        {
            await Shell.Current.DisplayAlert("Warning", validationStatus, "Ok");
        }

    }
}
