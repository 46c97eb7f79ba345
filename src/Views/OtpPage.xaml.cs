/*
 * OTP entry page. It checks that the code is 4 characters long, asks OtpValidationViewModel to
 * verify it while a loading popup shows, and on success routes to the course route. Users can also
 * change their phone number through a prompt. That number is validated locally before the view
 * model resends the OTP. The page also offers a plain resend and a back link to MainPage.
 * OnAppearing calls the view model's setup on every appearance.
 */
using LantaVia.ViewModels;
using LantaVia.Extenstions;
using LantaVia.Popups;
using LantaVia.Constants;
using CommunityToolkit.Maui.Views;
using System.Text.RegularExpressions;


namespace LantaVia.Views;

public partial class OtpPage : ContentPage
{
    readonly LoadingPopup Popup = new LoadingPopup();

    private OtpValidationViewModel viewModelLocal;
    /// <summary>
    /// Guards OnLoginClicked against re-entry. It is set before work starts and reset either on a
    /// validation error or once the view model's check returns.
    /// </summary>
    bool isLoaidng = false;

    public OtpPage(OtpValidationViewModel viewModel)
	{
		InitializeComponent();

        BindingContext = viewModel;
        viewModelLocal = viewModel;
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        Shell.Current.FlyoutBehavior = FlyoutBehavior.Disabled;
        base.OnNavigatedTo(args);
    }

    public async void OnLoginClicked(object sender, EventArgs e)
    {
        try
        {
            if (isLoaidng==false)
            {
                // Only presence and an exact length of 4 are checked, e.g. "123" yields the
                // 4-digit message.
                string validationStatus = ValidateOtp(viewModelLocal.Otp);

                isLoaidng = true;

                if (!validationStatus.Equals("OK")) {
                    await Shell.Current.DisplayAlert("Error!", validationStatus, "OK");
                    isLoaidng = false;
                    return;
                }

                try
                {
                    // The popup is shown through the dispatcher. If showing it throws, the message
                    // is written to the console and login continues.
                    this.Dispatcher.Dispatch(() => {
                        this.ShowPopup(Popup);
                    });
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }

                // The popup is closed whatever the result, and the guard flag is reset before
                // acting on it.
                bool response = await viewModelLocal.ValidateOtp();
                Dispatcher.Dispatch(() => {
                    Popup.Close();
                });

                isLoaidng = false;
                if (response == true)
                {
                    try
                    {
                        MainThread.BeginInvokeOnMainThread(async () => {
                            await Shell.Current.GoToAsync(AppConstants.COURSE_ROUTE);
                        });
                    }catch(Exception ex)
                    {
                        await Shell.Current.DisplayAlert("warning" , ex.Message, "");
                    }

                }
            
            }
        }
        catch (Exception ex)
        {
            // Any exception from the login flow ends as an alert showing its message.
            await Shell.Current.DisplayAlert("warning", ex.Message, "");
        }


    }



    /// <summary>
    /// Checks run in order: null, empty or whitespace gives the enter message; a length other than
    /// 10 gives the 10-digit message; any non-digit then gives "Invalid phone number". For example,
    /// " 123456789" passes the length check but fails the regex because of the space.
    /// </summary>
    private static string ValidatePhoneNumber(string phoneNumber)
    {
        if (phoneNumber == null)
            return "Please enter your mobile number!";

        else if (phoneNumber.Length == 0)
            return "Please enter your mobile number!";

        else if (String.IsNullOrWhiteSpace(phoneNumber))
            return "Please enter your mobile number!";

        else if (phoneNumber.Length != 10)
            return "Please enter a 10 digit mobile number!";

        else if (!Regex.IsMatch(phoneNumber, @"^\d+$"))
        {
            return "Invalid phone number";
        }

        return "OK";

    }


    private static string ValidateOtp(string Otp)
    {
        if (Otp == null)
            return "Please enter OTP!";

        else if (Otp.Length == 0)
            return "Please enter OTP!";

        else if (String.IsNullOrWhiteSpace(Otp))
            return "Please enter OTP!";

        else if (Otp.Length !=4)
            return "Please enter a 4 digit OTP!";

        return "OK";

    }
    
    
    public async void OnChangePhoneNumberClicked(object sender, EventArgs e)
    {
        if (sender != null)
        {

            await (sender as View).AddAnimation(Color.FromRgb(230, 230, 231), Color.FromRgb(238, 238, 238));

            // The prompt limits input to 10 characters and returns null on Cancel, which exits
            // without any alert.
            string result = await DisplayPromptAsync(
                     title: "Change Mobile Number",
                     message: "Enter new phone number",
                     accept: "OK",
                     cancel: "Cancel",
                     initialValue: null,
                     maxLength: 10,
                     keyboard: Keyboard.Numeric);

            if (result == null)
            {
                return;
            }


            // Whitespace-only input gets its own message before full validation.
            if (result != null && result.Trim().Length == 0)
            {
                await Shell.Current.DisplayAlert("Error!", "Empty phone number not allowed", "OK");
                return;
            }

            if (result != null && result.Trim().Length != 0)
            {

                var validationStatus = ValidatePhoneNumber(result);

                if (!validationStatus.Equals("OK"))
                {
                    await Shell.Current.DisplayAlert("Error!", validationStatus, "OK");
                }
                else
                {

                    // The new number is stored on the view model before ResendOtp(true) runs. The
                    // plain resend button passes false instead.
                    viewModelLocal.PhoneNumber = result;

                    viewModelLocal.ResendOtp(true);
                }

            }
        }
    }


    protected override void OnAppearing()
    {
        base.OnAppearing();
        viewModelLocal.setup();
    }


    private async void OnBackButtonPressed(object sender, TappedEventArgs e)
    {
        await Shell.Current.GoToAsync("//MainPage");
    }

    public void ResendOtp(object sender, EventArgs e)
    {
        viewModelLocal.ResendOtp(false);
    }

    /// <summary>
    /// Focuses the OTP entry as soon as it has loaded.
    /// </summary>
    private void OtpEntry_Loaded(object sender, EventArgs e)
    {
        OtpEntry.Focus();
    }
}
